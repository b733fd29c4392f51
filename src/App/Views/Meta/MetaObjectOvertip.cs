/*
 * Tooltip panel for a selected meta node, placed on a sphere canvas around the main camera.
 * UpdateData copies the node and its formatted item descriptions, and Redraw fills the texts.
 * Redraw hides details behind placeholder data when fog covers the node, and it chooses the large
 * or small background. While enabled, Update calls Switch when the aim point leaves the current
 * background, and it cycles the item list by cross-fading two text slots every ItemTimeLength
 * seconds. Disabling clears the data and raises Hidden; the go button raises Selected.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Components.Events;
using Unity.Components.Scene;
using Unity.Components.SoundsManager;
using Unity.Components.UI;
using UnityEngine;
using UnityEngine.UI;

namespace App.Views.Meta
{


    public class MetaObjectOvertip : SingleView
    {
        public WeakEvent<MetaObjectOvertip> Selected = new WeakEvent<MetaObjectOvertip>();
        public WeakEvent Hidden = new WeakEvent();

        [SceneBind("Name")]
        private Text _name;

        [SceneBind("Virus")]
        private Text _virusText;

        [SceneBind("Desc")]
        private Text _desc;

        [SceneBind("ItemLabel")]
        private Text _itemLabel;

        [SceneBind("ItemDesc1")]
        private Text _itemDesc1;

        [SceneBind("ItemDesc2")]
        private Text _itemDesc2;

        [SceneBind("GoButtonSelect", true)]
        private TargetedUI _button;

        [SceneBind("Back", true)]
        private RectTransform _back;

        [SceneBind("BackSmall", true)]
        private RectTransform _backSmall;

        [SceneBind(true)]
        private SphereCanvas _sphereCanvas;

        public float ItemTimeLength = 3;
        
        public float ItemFadeLength = 0.5f;

        /// <summary>
        /// Position in _itemsToShow of the next item to show. SwitchItem wraps it and Redraw resets
        /// it to 0.
        /// </summary>
        private int _itemIndex;
        /// <summary>
        /// Time of the last carousel step. Redraw resets it to 0, so the next step starts on the
        /// first Update where Time.time exceeds ItemTimeLength.
        /// </summary>
        private float _lastItemSwitchTime;
        /// <summary>
        /// Slot currently showing an item. SwitchItem alternates it between _itemDesc1 and
        /// _itemDesc2.
        /// </summary>
        private Text _activeItemText;
        /// <summary>
        /// Label text as authored, captured in Init so the "n/count" suffix is appended to it
        /// rather than added onto the last suffix.
        /// </summary>
        private string _itemLabelBaseText;

        /// <summary>
        /// Background used for the outside-click and aim hit tests. Redraw sets it to match the
        /// background that is shown.
        /// </summary>
        private RectTransform _currentBack;

        private List<string> _itemsToShow = new List<string>();
        private Models.Node _node;

        /// <summary>
        /// True when fog covers the node and placeholder data was used, so an empty item list reads
        /// as unknown rather than as having no items.
        /// </summary>
        private bool _isHidden;
        public Models.Node Node
        {
            get
            {
                return _node;
            }
        }

        /// <summary>
        /// Must run before use. It binds fields, points the sphere canvas at the main camera with
        /// the HelmetUI object as its flat canvas, and subscribes to the button, redraw and click
        /// events.
        /// </summary>
        public void Init()
        {
            base.Init();
            SceneBindContainer.BindObjects(this, transform);
            _sphereCanvas.Center = Camera.main.transform;
            _sphereCanvas.FlatCanvas = Scene.FindByName("HelmetUI").transform;
            _itemLabelBaseText = _itemLabel.text;
            _button.OnActivated.AddListener(OnActivated);
            _viewModel.RedrawMetaObjectRequest.AddListener(Redraw);
            _viewModel.ClickInput.AddListener(OnClickInput);
        }

        private void OnClickInput(Vector2 mousePos)
        {
            // Only a left-button press outside the current background calls Switch; presses inside
            // it are ignored here.
            if (IsEnabled && Input.GetMouseButtonDown(0))
            {
                if (!RectTransformUtility.RectangleContainsScreenPoint(_currentBack, mousePos, Camera.main))
                {
                    Switch();
                }
            }
        }

        private void Update()
        {
            if (IsEnabled)
            {
                if (_viewModel.IsAimPresented)
                {
                    // While the aim is shown, the screen centre acts as the pointer, so turning
                    // the view away from the panel calls Switch.
                    if (!RectTransformUtility.RectangleContainsScreenPoint(_currentBack, new Vector2(Screen.width / 2, Screen.height / 2), Camera.main))
                    {
                        Switch();
                    }
                }

                if (Time.time > _lastItemSwitchTime + ItemTimeLength)
                {
                    _lastItemSwitchTime = Time.time;
                    StartCoroutine(SwitchItem());
                }
            }
        }

        private IEnumerator SwitchItem()
        {
            // With no items, slot 1 shows a localized message and fades in, and this step ends
            // there.
            if (_itemsToShow.Count == 0)
            {
                if (_isHidden)
                {
                    _itemDesc1.text = Localization.TextResources.GetString("ItemsUnknown");
                }
                else
                {
                    _itemDesc1.text = Localization.TextResources.GetString("NoItemsAvailable");
                }
                _itemDesc2.text = string.Empty;
                _itemDesc1.CrossFadeColor(Color.white, ItemFadeLength, false, true);
                yield break;
            }

            Text outText, inText;

            // The slot now showing an item fades out while the other slot takes the new item.
            // After ItemFadeLength seconds the new item fades in and the old slot is emptied.
            if (_activeItemText == _itemDesc1)
            {
                outText = _itemDesc1;
                inText = _itemDesc2;
            }
            else
            {
                outText = _itemDesc2;
                inText = _itemDesc1;
            }

            _activeItemText = inText;

            
            Color c = Color.white;
            c.a = 0;

            inText.text = _itemsToShow[_itemIndex];
            // For example, with base text "Items", index 1 and three items, the label reads "Items
            // 2/3".
            _itemLabel.text = _itemLabelBaseText + string.Format(" {0}/{1}", _itemIndex + 1, _itemsToShow.Count);

            outText.CrossFadeColor(c, ItemFadeLength, false, true);
            yield return new WaitForSeconds(ItemFadeLength);
            inText.CrossFadeColor(Color.white, ItemFadeLength, false, true);
            outText.text = string.Empty;

            _itemIndex++;

            // UpdateData may clear the list during the fade wait, so the count is checked before
            // the modulo. With three items, index 3 wraps to 0.
            _itemIndex = _itemsToShow.Count == 0 ? 0 : _itemIndex % _itemsToShow.Count;
        }

        protected override void OnACEnabled()
        {
            // Reports the node's meta object type, or None when there is no node.
            _viewModel.OvertipSwitched.Invoke(_node == null ? Data.MetaObjectType.None : _node.MetaObject.Data.Type, true);
            Sound.PlayUI(SoundConfig.TooltipWindowOpen);
            base.OnACEnabled();
        }

        protected override void OnACDisabled()
        {
            _viewModel.OvertipSwitched.Invoke(_node == null ? Data.MetaObjectType.None : _node.MetaObject.Data.Type, false);
            // Reset drops the node and items before Hidden fires.
            Reset();
            Hidden.Invoke();
        }

        private void OnActivated(TargetedUI sender)
        {
            Sound.PlayUI(SoundConfig.Click);
            Selected.Invoke(this);
        }

        public void UpdateData(NodeView data)
        {
            _itemsToShow.Clear();
            if (data != null)
            {
                // The sphere canvas is given the node view's transform and this transform before
                // the node and its formatted item descriptions are copied.
                _sphereCanvas.AddOnLookPointAndFix(data.transform, transform);
                _node = data.Node;

                foreach (var item in _node.MetaObject.Data.Items)
                {
                    _itemsToShow.Add(Controllers.Logic.GetFormattedDescriptionGame(item, _model));
                }
            }
            else
            {
                _node = null;
            }

            Redraw();
        }

        public void Reset()
        {
            UpdateData(null);
        }

        private void Redraw()
        {
            if (_node == null)
            {
                _name.text = string.Empty;
                _desc.text = string.Empty;
                _currentBack = _back;
                _virusText.enabled = false;
                _itemDesc1.text = string.Empty;
                _itemDesc2.text = string.Empty;
                _itemLabel.text = string.Empty; 
                _isHidden = false;
            }
            else
            {
                var obj = _node.MetaObject;
                // When fog covers the node, placeholder data for MetaObjectType.None replaces the
                // name and description, the items are cleared and the virus text is hidden. If
                // that placeholder data is missing, the name and description keep their previous
                // text.
                if (!Controllers.Logic.IsFogVisible(_model, _node))
                {
                    _name.text = obj.Data.Name;
                    _desc.text = obj.Data.Description;
                    _virusText.enabled = obj.WithVirus;
                    _isHidden = false;
                }
                else
                {
                    var data = _staticData.GetMetaObjectData(Data.MetaObjectType.None);
                    if (data != null)
                    {
                        _name.text = data.Name;
                        _desc.text = data.Description;
                        _isHidden = true;
                        _itemsToShow.Clear();
                    }
                    _virusText.enabled = false;
                }

                // Nodes listed in the tree's NextFromRootNodes show the go button and the large
                // background. Other nodes show only the small background, which then becomes the
                // hit-test area.
                bool isNext = _model != null && _model.MetaModel.Tree.NextFromRootNodes.Contains(_node);

                BasicView.SetActive(_button.gameObject, isNext);
                BasicView.SetActive(_backSmall.gameObject, !isNext);
                BasicView.SetActive(_back.gameObject, isNext);

                if (isNext)
                {
                    _currentBack = _back;
                }
                else
                {
                    _currentBack = _backSmall;
                }

                _itemIndex = 0;
                _lastItemSwitchTime = 0;
            }
        }
    }
}
