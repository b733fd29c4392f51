/*
 * Base for state controllers: it signals completion through StateDone, and can enable or disable
 * its Children together. Enable also sets IsVisualUpdateRequired.
 */
using App.Views;
using System.Collections.Generic;
using Unity.Components.Events;

namespace App.Controllers
{
	public class StateController : ActiveComponent
	{
		public WeakEvent<StateController> StateDone = new WeakEvent<StateController>();
        protected List<ActiveComponent> Children = new List<ActiveComponent>();

		public bool IsVisualUpdateRequired { get; set; }

		protected void SwitchChildren(bool enabled)
		{
			foreach (var child in Children)
			{
				if(enabled)
					child.Enable();
				else
					child.Disable();
			}
		}

		public override void Enable()
		{
			IsVisualUpdateRequired = true;
			base.Enable();
		}

		protected void FireStateDone()
		{
			// Calls made while the controller is disabled are dropped.
			if (IsEnabled)
				StateDone.Invoke(this);
		}
	}
}
