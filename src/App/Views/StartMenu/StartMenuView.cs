/*
 * Shows the difficulty selection screen: four localized labels, four buttons and four rows of
 * stars. Init binds the scene objects, fills _m2v with each Complexity and its StarsView,
 * initializes those views and then calls Redraw. Redraw sets the labels and enables each button
 * only when Logic reports that complexity as available, attaching its press handler in that case.
 * It then shows the stars recorded for each complexity in the persistent model. A press raises
 * Selected with the matching Complexity. Enabling or disabling the view reports the change through
 * the view model's StartMenuWindowSwitched event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Unity.Components.SoundsManager;
using Unity.Components.Logs;
using Unity.Components.Events;
using Localization;
using App.Data;
using App.Controllers;
using Text = UnityEngine.UI.Text;

namespace App.Views.StartMenu
{


    public class StartMenuView : BasicView
    {
        [SceneBind("EasyText")] private Text _easyText;
        [SceneBind("NormalText")] private Text _normaText;
        [SceneBind("HardText")] private Text _hardText;
        [SceneBind("ExpertText")] private Text _expertText;

        [SceneBind("EasyButton", true)] private TargetedUI EasyRadioOn;
        [SceneBind("EasyStars", true)] private StarsView EasyStars;
        [SceneBind("NormalButton", true)] private TargetedUI MediumRadioOn;
        [SceneBind("NormalStars", true)] private StarsView MediumStars;
        [SceneBind("HardButton", true)] private TargetedUI HardRadioOn;
        [SceneBind("HardStars", true)] private StarsView HardStars;
        [SceneBind("ExpertButton", true)] private TargetedUI ExtremeRadioOn;
        [SceneBind("ExpertStars", true)] private StarsView ExpertStars;
        /// <summary>
        /// Carries the chosen complexity to listeners; the view itself starts nothing on a press.
        /// </summary>
        public WeakEvent<Complexity> Selected = new WeakEvent<Complexity>();

        /// <summary>
        /// Maps each complexity to its star row. Init adds all four keys with Dictionary.Add, which
        /// throws on a duplicate key, so Init is meant to run once.
        /// </summary>
        Dictionary<Complexity, StarsView> _m2v = new Dictionary<Complexity, StarsView>();

        public void Init()
        {
            SceneBindContainer.BindObjects(this, transform);
            base.Init();
            _m2v.Add(Complexity.Easy, EasyStars);
            _m2v.Add(Complexity.Medium, MediumStars);
            _m2v.Add(Complexity.Hard, HardStars);
            _m2v.Add(Complexity.Extreme, ExpertStars);
            foreach (var i in _m2v)
            {
                // Each star view is initialized here, before Redraw asks it to show stars.
                i.Value.Init();
            }
            Redraw();
        }

        protected override void OnACEnabled()
        {
            // The view model is told about the change before the base class handles it.
            ActiveComponent._viewModel.StartMenuWindowSwitched.Invoke(true);
            base.OnACEnabled();
        }

        protected override void OnACDisabled()
        {
            ActiveComponent._viewModel.StartMenuWindowSwitched.Invoke(false);
            base.OnACDisabled();
        }


        string GetComplexityName(Complexity c)
        {
            // The resource key is the enum name plus a suffix, so Complexity.Hard looks up
            // "Hard_complexity".
            return TextResources.GetString(c.ToString() + "_complexity");
        }

        public void Redraw()
        {
            _easyText.text = GetComplexityName(Complexity.Easy);
            _normaText.text = GetComplexityName(Complexity.Medium);
            _hardText.text = GetComplexityName(Complexity.Hard);
            _expertText.text = GetComplexityName(Complexity.Extreme);
            // A press handler is attached only in the available branch. A button that Logic
            // reports as unavailable is disabled and gets no listener from this method.
            if (Logic.IsComplexityAvailable(ActiveComponent._model, Complexity.Extreme, ActiveComponent._staticData))
            {
                ExtremeRadioOn.EnableUI();
                ExtremeRadioOn.OnActivated.AddListener(OnExtremePress);
                
            }
            else
            {
                ExtremeRadioOn.DisableUI();
            }

            // Hard, Medium and Easy follow the same pattern as Extreme, each asking Logic about
            // its own complexity.
            if (Logic.IsComplexityAvailable(ActiveComponent._model, Complexity.Hard, ActiveComponent._staticData))
            {
                HardRadioOn.EnableUI();
                HardRadioOn.OnActivated.AddListener(OnHardPress);

            }
            else
            {
                HardRadioOn.DisableUI();
            }

            if (Logic.IsComplexityAvailable(ActiveComponent._model, Complexity.Medium, ActiveComponent._staticData))
            {
                MediumRadioOn.EnableUI();
                MediumRadioOn.OnActivated.AddListener(OnMediumPress);
            }
            else
            {
                MediumRadioOn.DisableUI();
            }

            if (Logic.IsComplexityAvailable(ActiveComponent._model, Complexity.Easy, ActiveComponent._staticData))
            {
                EasyRadioOn.EnableUI();
                EasyRadioOn.OnActivated.AddListener(OnEasyPress);
            }
            else
            {
                EasyRadioOn.DisableUI();
            }
            foreach (var i in _m2v)
            {
                // StarsHistory is read by complexity key for every entry in _m2v. ShowStars clamps
                // each count to 0..3, so a stored 4 still shows three stars.
                i.Value.ShowStars(ActiveComponent._model.PersistentModel.StarsHistory[i.Key]);
            }
        }

        public void OnExtremePress(TargetedUI s)
        {
            Log.Debug("start menu: tutor mode press");
            // Every press handler logs a debug line and then raises Selected with its own
            // complexity.
            Selected.Invoke(Complexity.Extreme);
        }

        public void OnEasyPress(TargetedUI s)
        {
            Log.Debug("start menu: easy mode press");
            Selected.Invoke(Complexity.Easy);
        }

        public void OnMediumPress(TargetedUI s)
        {
            Log.Debug("start menu: medium mode press");
            Selected.Invoke(Complexity.Medium);
        }

        public void OnHardPress(TargetedUI s)
        {
            Log.Debug("start menu: hard mode press");
            Selected.Invoke(Complexity.Hard);
        }
    }
}
