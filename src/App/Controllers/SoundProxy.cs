/*
 * Keeps static handles to two looping ambient sounds, a menu music loop and an intro loop. Each is
 * created through Sound on first need and later paused, resumed, rewound or stopped. The handles
 * are static, so every SoundProxy instance and every static caller share the same players.
 */
using Unity.Components.SoundsManager;
using Unity.Components.SoundsManager.Tools;
using App.Models;

namespace App.Controllers
{
    /// <summary>
    /// player, who can play sounds
    /// </summary>
    public class SoundProxy : ActiveComponent
    {
        /// <summary>
        /// Static, so they outlive any single SoundProxy and are shared by all instances.
        /// </summary>
        private static IAudioSourceController _ambient1;
        private static IAudioSourceController _ambient2;
        private static IAudioSourceController _music;
        private static IAudioSourceController _intro;

        protected override void OnInit()
        {
            base.OnInit();
            ResetAmbients();
        }

        /// <summary>
        /// Creates the ambient and music loops if missing and pauses them at once, so they are
        /// ready for a later resume.
        /// </summary>
        public static void PrepareCache()
        {
            StartOrResumeAmbient();
            PauseAmbient();
        }

        /// <summary>
        /// Rewinds the players without pausing or stopping them; the intro loop is left untouched.
        /// </summary>
        public static void ResetAmbients()
        {
            if (!Sound.IsNull(_ambient1))
                _ambient1.Player.time = 0;

            if (!Sound.IsNull(_ambient2))
                _ambient2.Player.time = 0;

            if (!Sound.IsNull(_music))
                _music.Player.time = 0;
        }

        /// <summary>
        /// Missing loops are created first, so the three UnPause calls have handles to act on.
        /// </summary>
        public static void StartOrResumeAmbient()
        {
            if (Sound.IsNull(_ambient1))
                _ambient1 = Sound.PlayUILoop(SoundConfig.MetaGame1);
            if (Sound.IsNull(_ambient2))
                _ambient2 = Sound.PlayUILoop(SoundConfig.MetaGame2);

            if (Sound.IsNull(_music))
                _music = Sound.PlayMusicLoop("menu");

            _ambient1.Player.UnPause();
            _ambient2.Player.UnPause();
            _music.Player.UnPause();
        }

        public static void PauseAmbient()
        {
            if (!Sound.IsNull(_ambient1))
                _ambient1.Player.Pause();
            if (!Sound.IsNull(_ambient2))
                _ambient2.Player.Pause();
            if (!Sound.IsNull(_music))
                _music.Player.Pause();
        }

        /// <summary>
        /// Starts the intro loop if it is absent and makes sure the menu music exists and is
        /// playing.
        /// </summary>
        public static void StartIntro()
        {
            if (Sound.IsNull(_intro))
                _intro = Sound.PlayUILoop(SoundConfig.StartMenu);

            if (Sound.IsNull(_music))
                _music = Sound.PlayMusicLoop("menu");

            _music.Player.Play();
        }

        /// <summary>
        /// Clearing the handle after stopping lets the next StartIntro create a fresh intro loop.
        /// </summary>
        public static void StopIntro()
        {
            if (_intro != null)
            {
                _intro.Stop(false, 0.8f);
                _intro = null;
            }
        }
    }
}
