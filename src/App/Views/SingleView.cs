/*
 * Lets only one SingleView be open at a time. Enabling a view broadcasts
 * SingleWindowStatusRequest, and every other listening view disables itself in response. While the
 * static Locked field names a view, Enable and Disable on any other view do nothing.
 */
using UnityEngine;

namespace App.Views
{
	public class SingleView : BasicView
	{
		public static SingleView Locked = null;

		public override void Init()
		{
			ActiveComponent._viewModel.SingleWindowStatusRequest.AddListener(OnSingleWindowStatusRequest);
			base.Init ();
		}

		protected void OnSingleWindowStatusRequest (SingleView v)
		{
			if(v != this)
			{
				Disable();
			}
		}

		public override void Enable ()
		{
			if(Locked != null)
			{
				if(Locked != this)
				{
					return;
				}
			}
			ActiveComponent._viewModel.SingleWindowStatusRequest.Invoke(this);
			base.Enable ();
		}

		public override void Disable()
		{
			if(Locked != null)
			{
				if(Locked != this)
				{
					return;
				}
			}
			base.Disable();
		}
	}
}
