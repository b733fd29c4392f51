/*
 * Plays the intro, win and defeat cut scenes as coroutines and reports completion through a
 * callback. Each scene sets the view model's skippable flag and starts its sound and animation. It
 * then waits until a fixed time passes, an animator layer reaches its "wait" state, or the shared
 * _interrupted flag is raised by the view model's interruption input. The intro relies on
 * LoadAdditionalAssetsForIntro having already created the flight and attack objects, which it
 * finds by name. Sounds started by any scene are kept in _sounds, and they are faded out and
 * dropped when the view model signals a scene fade.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Components.Events;
using Unity.Components.SoundsManager;
using Unity.Components.SoundsManager.Tools;
using UnityEngine;

namespace App.Views
{
    public class CutSceneView : ActiveComponent
    {
        /// <summary>
        /// Shared by every cut-scene coroutine here: cleared when a scene starts, set by
        /// interruption input, and set again when a scene ends.
        /// </summary>
        private bool _interrupted;

        /// <summary>
        /// Controllers of the cut-scene sounds started here, kept so that StopCutsceneSounds can
        /// fade them out together.
        /// </summary>
        private readonly List<IAudioSourceController> _sounds = new List<IAudioSourceController>();

        protected override void OnInit()
        {
            SceneBindContainer.BindObjects(this);
            _viewModel.InterruptionInput.AddListener(OnInterruptionInput);
            _viewModel.SceneFadeStarted.AddListener(Cleanup);
        }

        private void Cleanup()
        {
            StopCutsceneSounds();
        }

        /// <summary>
        /// Picks the coroutine by scene. Any value other than Intro, Win or Defeat starts nothing,
        /// and the callback is then never called.
        /// </summary>
        public void Play(CutScene cutScene, System.Action<bool> callback)
        {
            if (cutScene == CutScene.Intro)
            {
                StartCoroutine(PlayIntroCutScene(callback));
            }
            else if (cutScene == CutScene.Win)
            {
                StartCoroutine(PlayWinCutScene(callback));
            }
            else if (cutScene == CutScene.Defeat)
            {
                StartCoroutine(PlayDefeatCutScene(callback));
            }
        }

        private IEnumerator PlayDefeatCutScene(System.Action<bool> callback)
        {
            _viewModel.IsSkippableCutScenePlaying = true;
            // The nuclear environment object is removed before the defeat prefab is spawned. The
            // player is then reparented under the prefab's TRS child at zero local position and
            // rotation, so it moves with that child.
            var go = GameObject.Find("envGameNuclear");
            Destroy(go);
            var p = GameObject.Find("Player");

            var cutSceneProt = Resources.Load("CutScenes/defeat");
            var cutScene = Instantiate(cutSceneProt) as GameObject;
            var trs = cutScene.transform.FindChild("TRS");
            p.transform.parent = trs;
            p.transform.localPosition = Vector3.zero;
            p.transform.localRotation = Quaternion.identity;
            _sounds.Add(Sound.PlayUI(SoundConfig.CutSceneDefeat));

            _interrupted = false;
            // Time is summed from deltaTime after each end-of-frame yield. The scene lasts about 7
            // seconds of scaled time, or ends on the first frame after an interruption.
            float time = 0;
            while (time < 7f && !_interrupted)
            {
                yield return new WaitForEndOfFrame();
                time += Time.deltaTime;
            }

            _interrupted = true;
            _viewModel.IsSkippableCutScenePlaying = false;

            if (callback != null)
            {
                // The callback always gets true, whether the scene ran its full time or was
                // skipped.
                callback(true);
            }
        }

        private IEnumerator PlayWinCutScene(System.Action<bool> callback)
        {
            _viewModel.IsSkippableCutScenePlaying = true;
            var p = GameObject.Find("Player");
            var cutSceneProt = Resources.Load("CutScenes/win");
            var cutScene = Instantiate(cutSceneProt) as GameObject;
            // Unlike the defeat scene, the player is attached to the prefab root itself.
            p.transform.parent = cutScene.transform;
            p.transform.localPosition = Vector3.zero;
            p.transform.localRotation = Quaternion.identity;
            _sounds.Add(Sound.PlayUI(SoundConfig.CutSceneWin));
            var anim = cutScene.GetComponentInChildren<Animator>();

            _interrupted = false;

            // Starts the "go" state on every animator layer, from the highest index down to 0,
            // without waiting on any of them. Only the 7-second loop below decides when the scene
            // ends.
            for (int i = anim.layerCount - 1; i >= 0; i--)
            {
                PlayAnimator(anim, i, "go");
            }

            float time = 0;
            while (time < 7f && !_interrupted)
            {
                yield return new WaitForEndOfFrame();
                time += Time.deltaTime;
            }

            _interrupted = true;

            _viewModel.IsSkippableCutScenePlaying = false;

            if (callback != null)
            {
                callback(true);
            }
        }

        /// <summary>
        /// Prepares the intro by spawning the flight and attack prefabs under fixed names that
        /// PlayIntroCutScene finds with GameObject.Find, so this has to run first. The flight
        /// animator is disabled so its animation holds until the intro enables it. A copy of the
        /// Sphere child is placed at the same world position with its MeshRenderer turned on; the
        /// intro destroys that copy 0.1 seconds after it starts.
        /// </summary>
        public static void LoadAdditionalAssetsForIntro()
        {

            var cutSceneFlightProt = Resources.Load("CutScenes/flight");
            var cutSceneFlight = Instantiate(cutSceneFlightProt) as GameObject;
            cutSceneFlight.name = "__cutSceneFlight__";
            cutSceneFlight.GetComponent<Animator>().enabled = false;
            var sphere = cutSceneFlight.transform.Find("playerROOT/TRS/Sphere");
            var sphereClone = GameObject.Instantiate(sphere.gameObject);
            sphereClone.transform.parent = sphere.transform.parent;
            sphereClone.transform.position = sphere.transform.position;
            sphereClone.name = "sphereClone";
            sphereClone.GetComponent<MeshRenderer>().enabled = true;

            var cutSceneAttackProt = Resources.Load("CutScenes/attack");
            var cutSceneAttack = Instantiate(cutSceneAttackProt) as GameObject;
            cutSceneAttack.name = "__cutSceneAttack__";
        }

        /// <summary>
        /// Fades each tracked sound out over 0.8 seconds, skipping null entries and those without a
        /// player. The list is then emptied, skipped entries included.
        /// </summary>
        public void StopCutsceneSounds()
        {
            foreach (var audioSourceController in _sounds)
            {
                if (audioSourceController != null && audioSourceController.Player != null)
                {
                    audioSourceController.Stop(false, 0.8f);
                }
            }

            _sounds.Clear();
        }

        private IEnumerator PlayIntroCutScene(System.Action<bool> callback)
        {
            _viewModel.IsSkippableCutScenePlaying = true;

            var cutSceneFlight = GameObject.Find("__cutSceneFlight__");
            var cutSceneAttack = GameObject.Find("__cutSceneAttack__");

            _interrupted = false;
            var attack = Sound.PlayUI(SoundConfig.CutSceneAttack);
            _sounds.Add(attack);

            var sphere = cutSceneFlight.transform.Find("playerROOT/TRS/sphereClone");
            Destroy(sphere.gameObject, 0.1f);

            var animf = cutSceneFlight.GetComponent<Animator>();
            animf.enabled = true;
            // Waits for the flight animation on layer 0 to reach its "wait" state. If an
            // interruption comes first, the layer jumps to its "interruption" state.
            yield return StartCoroutine(PlayAnimatorWithInterruption(animf, "CutSceneFlight", true));

            // When the flight part was skipped, the attack sound is moved ahead to 6.431 seconds
            // behind a fade. This runs alongside the rest of the scene and is not waited on.
            if (_interrupted)
            {
                StartCoroutine(ChangeSoundTimeWithFade(attack, 6.431f));
            }

            // Сбрасываем в первый запуск во избежание пропуска самого начала анимации.
            if (!App.Controllers.Logic.IsFirstLaunchEver(_model))
            {
                // Outside the first launch the flag is forced on. The layer-0 wait below then
                // returns after its first frames, so the attack animation is not waited on.
                _interrupted = true;
            }

            var anim0 = cutSceneAttack.GetComponent<Animator>();
            anim0.enabled = true;

            // Layers are started from the highest index down, so all higher layers are already
            // playing "go" when layer 0 is started and waited on.
            for (int i = anim0.layerCount - 1; i >= 0; i--)
            {
                if (i == 0)
                {
                    yield return StartCoroutine(PlayAnimatorWithInterruption(anim0, i, "go", false));
                }
                else
                {
                    PlayAnimator(anim0, i, "go");
                }
            }

            _interrupted = true;

            _viewModel.IsSkippableCutScenePlaying = false;

            if (callback != null)
            {
                callback(true);
            }
        }

        /// <summary>
        /// Fades out over 0.8 seconds and waits the same 0.8 seconds, so the seek happens while the
        /// sound is silent. It then sets the playback position and fades back in over 0.8 seconds.
        /// </summary>
        private IEnumerator ChangeSoundTimeWithFade(IAudioSourceController a, float time)
        {
            a.FadeOut(0.8f, 0);
            yield return new WaitForSeconds(0.8f);
            a.Player.time = time;
            a.FadeIn(0.8f);
        }

        private void OnInterruptionInput()
        {
            _interrupted = true;
        }


        /// <summary>
        /// Plays a state through a hash built from the layer name and state name, without waiting
        /// for it.
        /// </summary>
        private void PlayAnimator(Animator animator, int layerIndex, string stateName)
        {
            var layerName = animator.GetLayerName(layerIndex);
            var hash = UnityUtils.HashOnLayer(layerName, stateName);
            animator.Play(hash);
        }

        /// <summary>
        /// Starts the state and lets one frame pass so the Animator applies it. It then checks once
        /// per frame: an interruption ends the wait, first jumping to the layer's "interruption"
        /// state if asked. Otherwise the wait ends when the current state's nameHash matches the
        /// layer's "wait" state. If that state is never reached and no interruption comes, the loop
        /// keeps running.
        /// </summary>
        private IEnumerator PlayAnimatorWithInterruption(Animator animator, int layerIndex, string stateName, bool resetOnInterruption)
        {
            var layerName = animator.GetLayerName(layerIndex);
            var hash = UnityUtils.HashOnLayer(layerName, stateName);
            var waithash = UnityUtils.HashOnLayer(layerName, "wait");

            animator.Play(hash);
            yield return new WaitForEndOfFrame();

            do
            {
                yield return new WaitForEndOfFrame();

                if (_interrupted)
                {
                    if (resetOnInterruption)
                    {
                        var interruption = UnityUtils.HashOnLayer(layerName, "interruption");
                        animator.Play(interruption);
                    }

                    break;
                }

                hash = animator.GetCurrentAnimatorStateInfo(layerIndex).nameHash;
            }
            while (hash != waithash);

        }

        /// <summary>
        /// Same wait, always on layer 0.
        /// </summary>
        private IEnumerator PlayAnimatorWithInterruption(Animator animator, string stateName, bool resetOnInterruption)
        {
            return PlayAnimatorWithInterruption(animator, 0, stateName, resetOnInterruption);
        }
    }
}
