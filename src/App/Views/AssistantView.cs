/*
 * Sets up the UI state for the guided tutorial. Each method sets ViewModel flags for shop closing
 * and resource visibility, then raises ResourcesRedrawRequest so the resource displays redraw.
 */
using Unity.Components.Scene;
using Unity.Components.Logs;
using Unity.Components.SoundsManager;
using App.Models;
using App.Data;

namespace App.Views
{
    /// <summary>
    /// Class that represents cartoon guided tour of game
    /// </summary>
    public class AssistantView : ActiveComponent
    {
        protected override void OnInit()
        {
            SceneBindContainer.BindObjects(this);
        }

        public void SetTutorialEnvironment()
        {
            // The shop cannot be closed and both resources are hidden until later tutorial steps
            // show them.
            _viewModel.IsShopCloseable = false;
            _viewModel.ShowTimeResource = false;
            _viewModel.ShowProteinResource = false;

            _viewModel.ResourcesRedrawRequest.Invoke();
        }

        public void TryToShowAction(AssistantAction action)
        {
            // Resources appear in stages: Introduction hides both, Racing0 shows protein only,
            // Racing1 shows both. Any other event leaves the flags unchanged.
            if (action.Event == AssistantEvent.Introduction)
            {
                _viewModel.ShowTimeResource = false;
                _viewModel.ShowProteinResource = false;
                _viewModel.ResourcesRedrawRequest.Invoke();
            }
            else if (action.Event == AssistantEvent.Racing0)
            {
                _viewModel.ShowTimeResource = false;
                _viewModel.ShowProteinResource = true;
                _viewModel.ResourcesRedrawRequest.Invoke();
            }
            else if (action.Event == AssistantEvent.Racing1)
            {
                _viewModel.ShowTimeResource = true;
                _viewModel.ShowProteinResource = true;
                _viewModel.ResourcesRedrawRequest.Invoke();
            }
        }

        public void TryToHideAction(AssistantAction action)
        {
            
        }
    }
}
