/*
 * Shows one shop offer: its name, both descriptions, a price with either a points icon or a time
 * icon, and a buy button. The button is enabled only when the model's resources allow the
 * purchase. Init binds the scene objects and hooks up the button. After that, UpdateDataAndRedraw
 * stores the item and refreshes every widget. Reset does the same with null, which shows
 * placeholder text and a disabled button. Activating the button raises Selected with this view, so
 * a parent can read Item from it.
 */
namespace App.Views.Meta
{
	using App.Controllers;
	using App.Models;
	using Unity.Components.Events;
	using Unity.Components.SoundsManager;
	using UnityEngine;
	using UnityEngine.UI;

	public class ShopItemView : BasicView
	{

		[SceneBind("Name")] private Text Name;
		[SceneBind("DescGame")] private Text DescGame;
		[SceneBind("DescFiction")] private Text DescFiction;
		[SceneBind("PriceCounter")] private Text PriceCounter;

		[SceneBind("PriceIcon1")] private Image PriceIcon1Points;
		[SceneBind("PriceIcon2")] private Image PriceIcon2Time;
		[SceneBind("BuyButtonSelect", true)] private TargetedUI Button;

		/// <summary>
		/// Raised from the button's OnActivated with this view as the argument, so listeners know
		/// which slot was chosen and can read its Item.
		/// </summary>
		public WeakEvent<ShopItemView> Selected = new WeakEvent<ShopItemView>();
		private RectTransform _rectTransform;
		public RectTransform RectTransform { get { return _rectTransform; } }

		private Item _item = null;
		public Item Item { get { return _item; } }

		public void Init ()
		{
			// Binding must come first so that Button is set when the listener is added below.
			SceneBindContainer.BindObjects(this, transform);
			base.Init ();

			// button
			Button.OnActivated.AddListener (OnActivated);
			_rectTransform = GetComponent<RectTransform>();
		}

		void OnActivated (TargetedUI sender)
		{
			Selected.Invoke(this);
		}

		public void UpdateDataAndRedraw (Item data)
		{
			_item = data;
			Redraw();
		}

		public void Reset()
		{
			UpdateDataAndRedraw(null);
		}

		void Redraw()
		{
			if(Item == null)
			{
				Name.text = "Name";
				DescGame.text = "DescriptionGame";
				DescFiction.text = "DescriptionFiction";
				PriceCounter.text = "-0";
				PriceIcon1Points.enabled = true;
				PriceIcon2Time.enabled = false;
				Button.DisableUI();
			}
			else
			{
				Name.text = _item.Data.Name;
				DescGame.text = Logic.GetFormattedDescriptionGame(_item.Data, ActiveComponent._model);
				DescFiction.text = _item.Data.DescriptionFiction;
				// A positive time cost takes precedence over points. With TimeCost 3 and
				// PointsCost 10, the counter shows "3" with the time icon and the points icon is
				// hidden.
				if(_item.Data.TimeCost>0)
				{
					PriceCounter.text = _item.Data.TimeCost.ToString();
					PriceIcon1Points.enabled = false;
					PriceIcon2Time.enabled = true;
				}
				else
				{
					PriceCounter.text = _item.Data.PointsCost.ToString();
					PriceIcon1Points.enabled = true;
					PriceIcon2Time.enabled = false;
				}

				// The button state is computed only here, so it changes with the resources only
				// when the view is redrawn.
				if(Logic.IsPurchasePossible(ActiveComponent._model.Resources, _item.Data))
				{
					Button.EnableUI();
				}
				else
				{
					Button.DisableUI();
				}
			}
		}
	}
}
