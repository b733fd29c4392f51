/*
 * End-of-game window showing a star rating, a title and a single button. Binding happens in
 * OnInit. Enabling and disabling turn the stars view on or off and report the window's visibility
 * through the view model's EndScreenWindowSwitched event. A button activation is passed on as
 * OnClosePressed, and UpdateData fills the texts and animates the stars for a given score and
 * outcome.
 */
using Unity.Components.Events;
using Unity.Components.Scene;
using Unity.Components.SoundsManager;
using UnityEngine;
using UnityEngine.UI;

namespace App.Views.Meta
{
    public class EndGameView : BasicView
    {
        [SceneBind("Button", true)]
        private TargetedUI _button;

        [SceneBind("TitleText")]
        private Text _titleText;

        [SceneBind("Button/ButtonText")]
        private Text _buttonText;

        [SceneBind("HelmetUI/Stars", true, true)]
        private StarsView _stars;

        public WeakEvent OnClosePressed = new WeakEvent();

        protected override void OnInit()
        {
            SceneBindContainer.BindObjects(this, transform);
            _stars.Init();
            _button.OnActivated.AddListener(OnButtonActiveted);
        }

        private void OnButtonActiveted(TargetedUI sender)
        {
            OnClosePressed.Invoke();
        }

        protected override void OnACEnabled()
        {
            _stars.Enable();
            _viewModel.EndScreenWindowSwitched.Invoke(true);
        }

        protected override void OnACDisabled()
        {
            _stars.Disable();
            _viewModel.EndScreenWindowSwitched.Invoke(false);
        }

        public void UpdateData(int score, bool win)
        {
            // The title comes from a random star-rating text key for this score, which is then
            // localized. The button text uses a win or fail key.
            string text = _staticData.GetRandomStarText(score);
            text = Localization.TextResources.GetString(text);
            _titleText.text = text;
            _stars.ShowStarsWithAnimation(score);
            if (win)
            {
                _buttonText.text = Localization.TextResources.GetString("EndScreenButtonText_Win");
            }
            else
            {
                _buttonText.text = Localization.TextResources.GetString("EndScreenButtonText_Fail");
            }
        }
    }
}
