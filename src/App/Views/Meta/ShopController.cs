/*
 * Runs the shop for the current tree root. Each root update rebuilds the offered items: up to two
 * random items from the root's meta object, or one fixed item in the tutorial. It then opens or
 * closes the shop. A successful purchase closes the shop until the next root update, adds and
 * applies the item, and raises ItemAddedEvent. _shopLogicIsClosed gates the toggle button, the
 * automatic opening after a new root is drawn, and the bottom button shown on enable.
 */
using System;
using System.Collections.Generic;
using App.Models;
using Unity.Components;
using Unity.Components.Logs;
using UnityEngine;
using UnityEngine.UI;
using App.Controllers;
using App.Data;
using Random = UnityEngine.Random;

namespace App.Views.Meta
{
    public class ShopController : ActiveComponent
    {
        [SceneBind("BottomButton", true)]
        private Transform _buttonObject;

        [SceneBind("BottomButton/Button", true)]
        private TargetedUI _openShopButton;

        [SceneBind("BottomButton/Button")]
        private Collider _buttonCollider;

        [SceneBind("BottomButton/Button/Name")]
        private UnityEngine.UI.Text _name;

        [SceneBind("ShopScreen", true)]
        private ShopView _shopView;

        private bool _shopLogicIsClosed;

        protected override void OnInit()
        {
            base.OnInit();
            SceneBindContainer.BindObjects(this);

            _shopView.Init();
            _shopView.Disable();

            _openShopButton.OnActivated.AddListener(OnOpenShopClick);

            _viewModel.ShopItemSelected.AddListener(OnItemSelected);
            // The listener is attached to the tree instance present at Init, so
            // _model.MetaModel.Tree must exist by then.
            _model.MetaModel.Tree.OnRootUpdated.AddListener(OnRootUpdated);
            _viewModel.NewRootDrawed.AddListener(OnNewRootDrawed);
            _viewModel.OvertipSwitched.AddListener(OnOvertipSwitched);
        }

        private void OnOvertipSwitched(MetaObjectType type, bool enabled)
        {
            // The button's collider is disabled while an overtip is shown.
            _buttonCollider.enabled = !enabled;
        }

        private void OnItemSelected(Item item)
        {
            string itemMsg = string.Format(
                "shop item '{0}' ({1})",
                item.Data.Name,
                item.Data.Type);
            // Purchase receives the message for its own logging. On failure nothing else changes.
            bool success = Logic.Purchase(_model.Resources, item.Data, itemMsg);
            if (success)
            {
                _shopView.OnItemWasBought();
                // Closing right after a purchase limits buying to one item per root update.
                CloseShopLogic();
                Logic.AddItem(_model, item);

                Log.Debug(
                    "{0} was bought",
                    itemMsg);

                Logic.ApplyItem(_model, _viewModel, item, _staticData);
                _model.ItemAddedEvent.Invoke(item);
            }
            else
                Log.Debug("unable to buy {0}", itemMsg);
        }

        private void OnNewRootDrawed()
        {
            if (!_shopLogicIsClosed)
                _shopView.Enable();
        }

        private void OnOpenShopClick(TargetedUI s)
        {
            if (_shopLogicIsClosed)
                return;

            _shopView.Switch();
        }

        private void CloseShopLogic()
        {
            _shopLogicIsClosed = true;
            _shopView.Disable();
            _openShopButton.DisableUI();
        }

        private void OpenShopLogic()
        {
            _shopLogicIsClosed = false;
            _openShopButton.EnableUI();
        }

        private void OnRootUpdated()
        {
            MetaObject mo = _model.MetaModel.Tree.RootNode.MetaObject;
            // A root without a meta object shows the text null.
            _name.text = mo == null ? "null" : mo.Data.Type.ToString();

            _model.MetaModel.AvailableItems.Clear();

            if (Logic.IsTutorial(_model))
            {
                ItemData data = _staticData.GetItemData(ItemType.IncreaseAverageSpeed);
                Item item = new Item();
                item.Data = data;

                _model.MetaModel.AvailableItems.Add(item);
            }
            else
            {
                var items = mo.Data.Items;
                // Draws repeat until c indices are held. With 5 items, draws of 3 then 1 give [1,
                // 3] after sorting, so offers keep data order. With 1 item only index 0 is used,
                // and with none the loop is skipped and nothing is offered.
                int c = Mathf.Min(2, items.Count);
                var usedIndecies = new List<int>();
                while (usedIndecies.Count < c)
                    usedIndecies.TryAdd(Random.Range(0, items.Count));

                usedIndecies.Sort((x, y) => x - y);
                foreach (int i in usedIndecies)
                {
                    ItemData data = items[i];
                    Item item = new Item();
                    item.Data = data;

                    _model.MetaModel.AvailableItems.Add(item);
                }
            }

            _shopView.UpdateData();

            bool isHidden = Logic.IsShopHidden(_model);
            if (!isHidden)
                OpenShopLogic();
            else
                CloseShopLogic();

            // This runs after OpenShopLogic, which enables the button, so a shop that is not
            // closeable keeps its button disabled even while open.
            if (!_viewModel.IsShopCloseable)
            {
                _openShopButton.DisableUI();
            }
        }

        protected override void OnACEnabled()
        {
            // The bottom button reappears only if the shop is open for the current root.
            if (!_shopLogicIsClosed)
                BasicView.SetActive(_buttonObject, true);
        }

        protected override void OnACDisabled()
        {
            BasicView.SetActive(_buttonObject, false);
            _shopView.Disable();
        }
    }
}
