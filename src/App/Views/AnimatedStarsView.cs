/*
 * Plays the star rating at the end of a round. ShowStars waits TimeOffset, then shows up to five
 * star images one by one, waiting each time for the Animator state named after that image. After
 * that it shows the score counter and a random rating text. PlayParticles plays the star sound and
 * particles at the star ShowStars last reached, using the shared _currentStarIndex. HideStars
 * turns all of it off again.
 */
using System.Collections;
using Localization;
using Unity.Components.Logs;
using Unity.Components.Scene;
using UnityEngine;
using UnityEngine.UI;
using Unity.Components.SoundsManager.Tools;
using Unity.Components.SoundsManager;

namespace App.Views
{
    public class AnimatedStarsView : ActiveComponent
    {
        public float TimeOffset = 0.0f;

        [SceneBind("Stars/NoStarsImage")]
        private Image _noStars;

        [SceneBind("Stars/StarsImage1")]
        private Image _stars1;

        [SceneBind("Stars/StarsImage2")]
        private Image _stars2;

        [SceneBind("Stars/StarsImage3")]
        private Image _stars3;

        [SceneBind("Stars/StarsImage4")]
        private Image _stars4;

        [SceneBind("Stars/StarsImage5")]
        private Image _stars5;

        [SceneBind("Stars/GoodJobText")]
        private Text _goodJobText;

        [SceneBind("Stars/CounterText")]
        private Text _counterText;

        [SceneBind("Stars/SurveyButtonFolder")]
        private Transform _feedbackButton;

        [SceneBind("Stars")]
        private Animator _mainAnim;

        private Image[] _stars = new Image[5];

        private IAudioSourceController _sound;

        [SceneBind("Stars/Particles")]
        private ParticleSystem _particles;

        private int _currentStarIndex;

        protected override void OnInit()
        {
            SceneBindContainer.BindObjects(this);

            // Array order sets the reveal order. OnInit must run before ShowStars or HideStars, or
            // the entries are null.
            _stars[0] = _stars1;
            _stars[1] = _stars2;
            _stars[2] = _stars3;
            _stars[3] = _stars4;
            _stars[4] = _stars5;
        }

        public void HideButtons()
        {
            if (_feedbackButton != null)
            {
                _feedbackButton.gameObject.SetActive(false);
            }
        }

        public IEnumerator ShowStars(int starsCount)
        {
            yield return new WaitForSeconds(TimeOffset);

            // For example, 7 becomes 5 and -1 becomes 0.
            int fixedStarsCount = Mathf.Clamp(starsCount, 0, 5);

            _noStars.enabled = true;

            for (int i = 0; i < _stars.Length; i++)
            {
                var st = _stars[i];
                // The loop runs over all five images, so stars past the count are disabled too;
                // only enabled stars wait for an animation.
                st.enabled = i < fixedStarsCount;

                if (st.enabled)
                {
                    _currentStarIndex = i;
                    // The Animator needs a state whose name matches the image's GameObject name.
                    yield return StartCoroutine(_mainAnim.WaitForAnimation(st.name));
                }
            }

            // Two-digit counter: a score of 7 out of 10 shots shows as 07/10.
            _counterText.text = string.Format("{0:00}/{1:00}", _model.ScoreValue, _staticData.Settings.TotalShots);

            // The text is picked for the clamped count, so counts above five share the five-star
            // texts.
            string tid = _staticData.GetRandomStarText(fixedStarsCount);

            string text = string.Empty;
            _staticData.TryGetText(tid, out text);
            _goodJobText.text = text;

            _counterText.enabled = true;
            _goodJobText.enabled = true;
        }

        public void PlayParticles()
        {
            // The previous star sound is stopped first, so rapid reveals do not stack sounds.
            if (_sound != null)
            {
                _sound.Stop();
            }

            // Stars has four entries: star index 4 clamps to 3, while the particle position below
            // uses the unclamped index into the five images.
            var index = Mathf.Clamp(_currentStarIndex, 0, SoundConfig.Stars.Length - 1);
            _sound = Sound.PlayUI(SoundConfig.Stars[index]);

            _particles.Stop();
            _particles.Clear();
            _particles.transform.position = _stars[_currentStarIndex].transform.position;
            _particles.Play();
        }

        public void HideStars()
        {
            _counterText.enabled = false;
            _goodJobText.enabled = false;
            _noStars.enabled = false;

            for (int i = 0; i < _stars.Length; i++)
            {
                _stars[i].enabled = false;
            }
        }

        /// <summary>
        /// Для кнопки фидбека
        /// </summary>
        public void ShowSurveyButton()
        {
            // Also activates every child of the survey button folder.
            _feedbackButton.gameObject.SetActiveRecursively(true);
        }
    }
}
