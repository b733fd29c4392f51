/*
 * Runs the shop window as a SingleView with two item slots and a close button, and locks itself
 * while it is open. Init collects both slots, records where each one starts, and routes a slot's
 * Selected into the view model's ShopItem. UpdateData fills the slots from the model's
 * AvailableItems. Switch refuses to close the shop while the view model says it is not closeable,
 * and OnItemWasBought makes it closeable again.
 */
namespace App.Views.Meta
{
	using System.Collections.Generic;
	using Unity.Components.SoundsManager;
	using UnityEngine;

	public class ShopView : SingleView
	{
		[SceneBind("Item1", true)] private ShopItemView _item1;
		[SceneBind("Item2", true)] private ShopItemView _item2;
		[SceneBind("Item2/CloseButton", true)] private TargetedUI _closeButton;

		List<ShopItemView> _views = new List<ShopItemView>();
		/// <summary>
		/// Anchored positions the slots had at Init, kept in _views order. UpdateData uses them to
		/// restore the layout after the one-item case has moved a slot.
		/// </summary>
		List<Vector2> _positions = new List<Vector2>();

		public override void Init ()
		{
			SceneBindContainer.BindObjects(this, transform);
			base.Init();

			_views.Add (_item1);
			_views.Add (_item2);
			foreach(var v in _views)
			{
				v.Init();
				v.Selected.AddListener(Selected);
				_positions.Add (v.RectTransform.anchoredPosition);
			}
			_closeButton.OnActivated.AddListener(Close);
		}

		protected override void OnACDisabled ()
		{
			if(Locked == this)
			{
				Locked = null;
			}

			ActiveComponent._viewModel.ShopViewSwitched.Invoke(false);
			base.OnACDisabled ();
		}

		protected override void OnACEnabled ()
		{
			// While this view is Locked, every other SingleView ignores Enable and Disable.
			// OnACDisabled releases the lock only if it is still held by this view.
			Locked = this;
			SetActive(_closeButton.gameObject, ActiveComponent._viewModel.IsShopCloseable);
			Sound.PlayUI(SoundConfig.ShopWindowOpen);
			ActiveComponent._viewModel.ShopViewSwitched.Invoke(true);
			base.OnACEnabled ();
		}

		void Close(TargetedUI s)
		{
			Switch ();
		}

		public override void Switch ()
		{
			// Only closing is gated. Switching a disabled shop always reaches base.Switch.
			if(IsEnabled) 
			{
				if(!ActiveComponent._viewModel.IsShopCloseable)
				{
					return;
				}
			}

			base.Switch ();
		}

		void Selected(ShopItemView sender)
		{
			ActiveComponent._viewModel.ShopItem = sender.Item;
		}

		public void UpdateData ()
		{
			ResetViews();
			var items = ActiveComponent._model.MetaModel.AvailableItems;
			if(items.Count > 1)
			{
				for(int i=0 ; i<items.Count ; ++i)
				{
					var src = items[i];
					var dst = _views[i];
					dst.RectTransform.anchoredPosition = _positions[i];
					dst.UpdateDataAndRedraw(src);
					dst.Enable();
				}
			}
			else
			{
				// With a single item, the first slot is hidden and the second slot shows it, moved
				// to x 0 at its recorded height. For example, a stored (150, -40) becomes (0,
				// -40).
				_views[0].Disable();
				var src = items[0];
				var dst = _views[1];
				dst.RectTransform.anchoredPosition = new Vector2(0, _positions[1].y);
				dst.UpdateDataAndRedraw(src);
				dst.Enable();
			}
		}

		void ResetViews()
		{
			foreach(var v in _views)
			{
				v.Reset();
			}
		}

		public void OnItemWasBought()
		{
			Sound.PlayUI(SoundConfig.Purchase);
			// After a purchase the close button's Switch check passes, so the player can leave the
			// shop.
			ActiveComponent._viewModel.IsShopCloseable = true;
		}
	}
}
