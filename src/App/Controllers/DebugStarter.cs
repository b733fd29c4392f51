/*
 * In debug builds, sets up a scene for standalone testing with a ViewModel, attached anchors and
 * an enabled AimController on this object; in release builds it destroys its own GameObject.
 */
using Unity.Components.Logs;
using UnityEngine;

namespace App.Controllers
{
	public class DebugStarter : ActiveComponent
	{
		void Awake()
		{
			if (Debug.isDebugBuild)
			{
				Log.Debug("debug starter is active on {0}", name);
				// A fresh ViewModel is created only when general init has not already run.
				if (!IsGeneralInited)
					_viewModel = new Models.ViewModel();
				Unity.Components.Scene.SceneAnchor.AttachAnchors();

				var controller = Unity.Components.Scene.Scene.GetOrCreate<AimController>(gameObject);
				controller.Init();
				controller.Enable();
			}
			else
			{
				// if in release build, kill self
				Destroy(gameObject);
			}
		}
	}
}
