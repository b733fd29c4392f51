/*
 * Holds the UI-side state of the game, shared between views and controllers. Part of it is plain
 * flags that they read and set directly, and part is weak events that they subscribe to for
 * redraw, switch and input notices. Three properties wrap a backing field and raise an event on
 * assignment. Progress and ShopItem raise theirs on every set, while CurrentDialog raises
 * DialogChanged only when the new value differs. Nodes maps each map Node to the NodeView that
 * draws it.
 */
using System;
using System.Collections.Generic;
using App.Data;
using App.Models;
using Localization;
using Unity.Components.Events;
using UnityEngine;
using App.Controllers;

namespace App.Models
{
    public class ViewModel : Changable
    {
        private float _progress;
        private Item _shopItem;
        private Dialog _currentDialog;

        //public
        public Dictionary<Node, Views.Meta.NodeView> Nodes = new Dictionary<Node, Views.Meta.NodeView>();
        public bool IsCarouselWorking = false;
        /// <summary>
        /// Declared without an initializer, so it stays null until some code assigns an array;
        /// readers must not index it before then.
        /// </summary>
        public float[] RacingFailAlertsOutruns;
        public bool IsSkippableCutScenePlaying = false;
        public bool IsAimPresented;
        public bool IsMoving;

        //properties
        public WeakEvent ProgressChanged = new WeakEvent();

        public float Progress
        {
            get { return _progress; }
            set
            {
                // Raised even when the same value is assigned again. AimView listens here, clamps
                // the value to 0..1 and hides the radial bar while Progress is 0 or below.
                _progress = value;
                ProgressChanged.Invoke();
            }
        }

        public WeakEvent<Item> ShopItemSelected = new WeakEvent<Item>();

        public Item ShopItem
        {
            get { return _shopItem; }
            set
            {
                // The new item, including null, is passed to listeners, so they receive the
                // selection without reading ShopItem back.
                _shopItem = value;
                ShopItemSelected.Invoke(_shopItem);
            }
        }

        public WeakEvent DialogChanged = new WeakEvent();

        public Dialog CurrentDialog
        {
            get { return _currentDialog; }
            set
            {
                // Because of this check, assigning the same dialog twice raises DialogChanged only
                // once.
                if (_currentDialog != value)
                {
                    _currentDialog = value;
                    DialogChanged.Invoke();
                }
            }
        }

        public WeakEvent MetaObjectSelectionShowed = new WeakEvent();
        public WeakEvent RedrawMetaObjectRequest = new WeakEvent();
        public WeakEvent RedrawFinalRoadsRequest = new WeakEvent();
        public WeakEvent NewRootDrawed = new WeakEvent();
        public WeakEvent<Views.SingleView> SingleWindowStatusRequest = new WeakEvent<Views.SingleView>();
        public WeakEvent PictureReady = new WeakEvent();
        public WeakEvent<AssistantEvent> AssistantEvent = new WeakEvent<AssistantEvent>();
        public WeakEvent<ScreenFeedback> FeedbackRequest = new WeakEvent<ScreenFeedback>();
        public WeakEvent ResourcesRedrawRequest = new WeakEvent();
        public WeakEvent<bool> ShopViewSwitched = new WeakEvent<bool>();
        public WeakEvent<string> CarouselItemDrawed = new WeakEvent<string>();
        public WeakEvent<MetaObjectType, bool> OvertipSwitched = new WeakEvent<MetaObjectType, bool>();

        public WeakEvent SceneFadeStarted = new WeakEvent();
        public WeakEvent SceneFadeded = new WeakEvent();

        //transition blocks
        public bool IsTransitionAllowed = true;

        /// <summary>
        /// AimView raises this at the end of each completed fade or immediate switch, passing the
        /// final visibility.
        /// </summary>
        public WeakEvent<bool> AimViewSwitched = new WeakEvent<bool>();
        public WeakEvent RacingCountdownDone = new WeakEvent();
        public WeakEvent RacingCountdownStart = new WeakEvent();

        public WeakEvent<bool, bool> CarouselSwitched = new WeakEvent<bool, bool>();

        public WeakEvent<bool> RacingPauseRequest = new WeakEvent<bool>();

        public WeakEvent<bool> EndScreenWindowSwitched = new WeakEvent<bool>();
        public WeakEvent<bool> RacingEndScreenSwitched = new WeakEvent<bool>();

        public WeakEvent StartFlight = new WeakEvent();
        public WeakEvent FlightToNewNodeStarted = new WeakEvent();

        public WeakEvent<bool> StartMenuWindowSwitched = new WeakEvent<bool>();

        public WeakEvent<bool> PauseMenuSwitched = new WeakEvent<bool>();

        public WeakEvent RootNodeEffectsPlayStart = new WeakEvent();
        public WeakEvent FogCleared = new WeakEvent();

        //resources visibility
        public bool ShowProteinResource = true;
        /// <summary>
        /// AssistantView toggles this flag and ShowProteinResource during the tutorial and then
        /// raises ResourcesRedrawRequest, because changing the flags alone triggers nothing.
        /// </summary>
        public bool ShowTimeResource = true;

        //shop settings
        public bool IsShopCloseable = true;

        //racing events
        public bool IsMovingOnRacing = true;

        public WeakEvent InterruptionInput = new WeakEvent();
        public WeakEvent PauseMenuInput = new WeakEvent();

        /// <summary>
        /// Carries the click position as a Vector2.
        /// </summary>
        public WeakEvent<Vector2> ClickInput = new WeakEvent<Vector2>();

        public WeakEvent VRModeChanged = new WeakEvent();
    }
}
