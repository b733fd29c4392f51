/*
 * Scene-bound view that plays a carousel item looked up by type, creating a fresh CarouselPlayer
 * for every play. It relays the player's cycle end as OnCycleDone and the start button's
 * activation as OnInterrupted, which effect classes listen to. Play takes the shared lock, fetches
 * the item from static data and reports the switch to the view model, then PlayInner replaces the
 * player a frame later. Disabling releases the lock, reports the switch off, destroys the player,
 * hides every element and clears both sprites.
 */
using System;
using System.Collections;
using App.Controllers;
using App.Data;
using Unity.Components.Events;
using Unity.Components.Logs;
using Unity.Components.Scene;
using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

namespace App.Views
{
  public class CarouselView: SingleView
  {
    [SceneBind("Image0")]
    private Image _activeImage;
    [SceneBind("Image1")]
    private Image _fakeImage;
    [SceneBind("TextBack")]
    private Image _textBack;
    [SceneBind("Text")]
    private Text  _text;
    [SceneBind("StartButton", true)]
	  private TargetedUI _startButton;
    [SceneBind("StartButton/StartText")]
    private Text _buttonText;

    [SceneBind]
    private Animator _anim;

    private CarouselItem _item;
    private CarouselPlayer _player;

    public WeakEvent OnCycleDone = new WeakEvent();
    public WeakEvent OnInterrupted = new WeakEvent();

    /// <summary>
    /// Binding runs first so the scene-bound fields used below are populated; the button and page
    /// text start hidden until a play shows them.
    /// </summary>
    protected override void OnInit()
    {
      SceneBindContainer.BindObjects(this, transform);
      base.OnInit();

      _startButton.OnActivated.AddListener(OnActivated);
      BasicView.SetActive(_startButton.gameObject, false);
      _textBack.enabled = false;
      _text.enabled = false;
    }

    /// <summary>
    /// Plays the click sound and signals the interruption; the listening effect decides what the
    /// interruption means.
    /// </summary>
    private void OnActivated(TargetedUI sender)
    {
      Unity.Components.SoundsManager.Sound.PlayUI(SoundConfig.Click);
      OnInterrupted.Invoke();
    }

    protected override void OnACDisabled()
    {
      // The lock is cleared only if it still belongs to this view, so a lock taken by another view
      // is kept.
      if (Locked == this)
      {
        Locked = null;
      }
      // Before any Play, _item is null, so the switch-off report says the item is not
      // interactible.
      _viewModel.CarouselSwitched.Invoke(false, _item != null && Controllers.Logic.IsCarouselItemInteractible(_item));
      DestroyPlayerIfExist();
      _activeImage.enabled = false;
      _fakeImage.enabled = false;
      _textBack.enabled = false;
      _text.enabled = false;
      BasicView.SetActive(_startButton.gameObject, false);
      _fakeImage.sprite = null;
      _activeImage.sprite = null;
      base.OnACDisabled();
    }

    public void Play(CarouselType type)
    {
      Locked = this;
      _item = _staticData.GetCarouselItem(type);
      _viewModel.CarouselSwitched.Invoke(true, Controllers.Logic.IsCarouselItemInteractible(_item));
      Play(_item);
    }

    private void DestroyPlayerIfExist()
    {
      if (_player != null)
      {
        Destroy(_player);
        _player = null;
      }
    }

    private void Play(CarouselItem item)
    {
      StartCoroutine(PlayInner(item));
    }

    /// <summary>
    /// The old player is destroyed before waiting a frame; Unity defers Destroy until the end of
    /// the frame, so the new player is created only after the old one and its coroutines are gone.
    /// </summary>
    private IEnumerator PlayInner(CarouselItem item)
    {
      DestroyPlayerIfExist();
      yield return new WaitForEndOfFrame();
      _player = gameObject.Create<CarouselPlayer>();
      // Every completed cycle of the player raises OnCycleDone on this view.
      _player.Init(_activeImage, _fakeImage, _text, _textBack, _viewModel, _anim, delegate {
        OnCycleDone.Invoke();
      });

      // Slides are comma-separated and empty entries are dropped, e.g. "a,,b" gives ["a","b"].
      var items = item.Slides.Split(new string[]{","}, StringSplitOptions.RemoveEmptyEntries);
      _buttonText.text = Localization.TextResources.GetString(item.ButtonText);

      // The start button appears only for interactible items, matching the flag sent in Play.
      BasicView.SetActive(_startButton.gameObject, Controllers.Logic.IsCarouselItemInteractible(item));
      _player.Play(items, item.ShowPageNumber, item.IsCycled);
    }

    /// <summary>
    /// Hover events that arrive before a player exists are ignored.
    /// </summary>
    public void OnImageHovered()
    {
      if (_player != null)
      {
        _player.OnImageHovered();
      }
    }
  }
}
