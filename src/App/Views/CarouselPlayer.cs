/*
 * Cycles through a list of slide names, loading each as a sprite from Resources under "Carousel/"
 * and swapping it in through an animation. Init must run before Play, because Play and the Show
 * coroutine use the images, text, animator and view model it stores. For each slide, Show updates
 * the fake image and the "n/total" text, waits for the "Carousel" animation, reports the slide to
 * the view model, and waits until the view model allows a transition. It then holds the slide for
 * a short delay. After the last slide the cycle-done callback fires, and non-cycled playback stops
 * there while cycled playback wraps to the first slide.
 */
using System.Collections;
using App.Models;
using Unity.Components.Events;
using Unity.Components.Logs;
using UnityEngine;
using UnityEngine.UI;

namespace App.Views
{
  public class CarouselPlayer : MonoBehaviour
  {
    /// <summary>
    /// Seconds each slide is held after the view model allows a transition; the last slide of a
    /// cycled carousel uses CYCLE_OFFSET_TIME instead.
    /// </summary>
    private const float ITEM_OFFSET_TIME = 0.2f;
    private const float CYCLE_OFFSET_TIME = 30f;

    private float _lastTime;
    private int _index;
    private string[] _items;

    private Image _activeImage;
    private Image _fakeImage;
    private Text _text;
    private Image _textBack;
    private Animator _anim;

    private ViewModel _viewModel;
    private System.Action _cycleDoneCallback;

    private bool _isCycled;

    public void Init(Image ac, Image fc, Text t, Image tb, ViewModel vm, Animator anim, System.Action OnCycleDoneCallback)
    {
      _activeImage = ac;
      _fakeImage = fc;
      _text = t;
      _textBack = tb;
      _viewModel = vm;
      _anim = anim;
      _cycleDoneCallback = OnCycleDoneCallback;
    }

    /// <summary>
    /// Resets the page counter and starts a new Show coroutine; Show reads _items[0] first, so
    /// items must hold at least one entry.
    /// </summary>
    public void Play(string[] items, bool showPageNumbers, bool isCycled)
    {
      _isCycled = isCycled;

      _items = items;
      _text.text = string.Empty;
      _index = 0;
      SwitchText(showPageNumbers);
      // With no sprite yet, the active image is hidden so nothing blank shows until OnImageHovered
      // copies a sprite onto it.
      if (_activeImage.sprite == null)
      {
        _activeImage.enabled = false;
      }
      _fakeImage.enabled = false;
      StartCoroutine(Show());
    }

    private void SwitchText(bool enabled)
    {
      _textBack.enabled = enabled;
      _text.enabled = enabled;
    }

    /// <summary>
    /// A null name gives a null sprite; otherwise the name is lower-cased under the Carousel
    /// folder, e.g. "Slide1" loads "Carousel/slide1".
    /// </summary>
    private Sprite GetSprite(string item)
    {
      if (item == null)
      {
        return null;
      }
      var resourse = "Carousel/" + item.ToLowerInvariant();
      return UnityEngine.Resources.Load<Sprite>(resourse);
    }

    private string GetCurrentText()
    {
      // One-based page label, e.g. _index 2 of 5 items gives "3/5".
      return string.Format("{0}/{1}", _index + 1, _items.Length);
    }

    /// <summary>
    /// Copies whatever sprite the animated fake image currently shows onto the active image and
    /// makes it visible.
    /// </summary>
    public void OnImageHovered()
    {
      _activeImage.sprite = _fakeImage.sprite;
      _activeImage.enabled = true;
    }

    /// <summary>
    /// The sprite and text are set before the fake image is enabled, so the new slide never appears
    /// with the old content; the caller resumes only once WaitForAnimation finishes.
    /// </summary>
    private IEnumerator ChangeItem(Sprite sprite)
    {
      _fakeImage.sprite = sprite;
      _text.text = GetCurrentText();
      _fakeImage.enabled = true;

      yield return StartCoroutine(_anim.WaitForAnimation("Carousel"));
    }

    public IEnumerator Show()
    {
      while (enabled)
      {
        var item = _items[_index];
        yield return StartCoroutine(ChangeItem(GetSprite(item)));

        Log.Debug("carousel player #{0}: {1}", GetInstanceID(), item);
        _viewModel.CarouselItemDrawed.Invoke(item);

        // Polls once per frame; the hold timer below starts only after permission, so the delay
        // counts from that moment, not from the draw.
        while (!_viewModel.IsTransitionAllowed)
        {
          yield return new WaitForEndOfFrame();
        }

        _lastTime = Time.time;
        // Example with 3 items: index 2 is last, so a cycled carousel holds it 30 s and a
        // non-cycled one holds it 0.2 s before the callback and the coroutine end.
        var last = _index == _items.Length - 1;
        var offset = ITEM_OFFSET_TIME;

        if (last && _isCycled)
        {
          offset = CYCLE_OFFSET_TIME;
        }

        while (Time.time < _lastTime + offset)
        {
          yield return new WaitForEndOfFrame();
        }

        if (last)
        {
          EventHelper.Invoke(_cycleDoneCallback);
          if (!_isCycled)
          {
            yield break;
          }
        }

        // Wraps around, e.g. with 3 items index 2 becomes 0.
        _index = (_index + 1) % _items.Length;
      }
    }
  }
}
