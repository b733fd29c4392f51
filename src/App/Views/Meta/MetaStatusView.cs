/*
 * Progress track that shows the player's position along a sequence of nodes. UpdateData creates
 * the track markers once and records the target index. The Redraw coroutine then fades in the
 * markers between the last drawn index and the target, slides the current-item marker to the
 * target, pauses, and stores the target as the new current index. GetA3DPosition spreads markers
 * along the line from Point0 to Point1. While enabled, the view sets itself as SingleView.Locked,
 * and on disable it clears that only if it still holds it.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Components.Scene;
using UnityEngine;
using UnityEngine.UI;

namespace App.Views.Meta
{
    public class MetaStatusView : SingleView
    {
        [SceneBind("Status")]
        private Text _statusText;

        [SceneBind("Point0")]
        private RectTransform _p0;

        [SceneBind("Point1")]
        private RectTransform _p1;

        [SceneBind("Owned/OwnedItem")]
        private Image _ownedItem;

        [SceneBind("CurrentItem")]
        private Image _currentItem;

        [SceneBind("Pendings/PendingItem")]
        private Image _pendingItem;

        [SceneBind("Viruses/Virus")]
        private Image _virus;

        private readonly List<Image> _viruses = new List<Image>();
        private Image[] _images;

        /// <summary>
        /// Index drawn by the last finished Redraw, used as one end of the next animated range.
        /// </summary>
        private int _currentIndex;
        /// <summary>
        /// Target index from the latest UpdateData, read when Redraw runs and when the status text
        /// is refreshed after a move.
        /// </summary>
        private int _indexToDraw;

        public int VirusesPerStep = 10;
        /// <summary>
        /// Seconds a fade-in takes to reach its target alpha.
        /// </summary>
        public float VirusAppearTime = 0.5f;
        /// <summary>
        /// Seconds the current-item marker takes to reach its target, whatever the distance.
        /// </summary>
        public float PlayerMoveTime = 1;
        public float AfterAnimationPauseTime = 2;

        protected override void OnInit()
        {
            base.OnInit();
            SceneBindContainer.BindObjects(this, transform);
            BasicView.SetActive(_pendingItem.gameObject, false);
            BasicView.SetActive(_ownedItem.gameObject, false);
            BasicView.SetActive(_virus.gameObject, false);
        }

        protected override void OnACEnabled()
        {
            SingleView.Locked = this;
            base.OnACEnabled();
        }

        protected override void OnACDisabled()
        {
            if (SingleView.Locked == this)
            {
                SingleView.Locked = null;
            }
            base.OnACDisabled();
        }

        /// <summary>
        /// Builds markers only on the first call: total - 1 clones of the pending item, placed in
        /// index order along the track. Later calls ignore total. With total 5 there are four
        /// markers and the text reads "1/5".
        /// </summary>
        private void TrySetData(int total)
        {
            if (_images == null)
            {
                _images = new Image[total - 1];

                for (int i = 0; i < _images.Length; i++)
                {
                    var image = UnityUtils.CloneUIElement(_pendingItem.gameObject).GetComponent<Image>();
                    image.rectTransform.anchoredPosition3D = GetA3DPosition(i);
                    BasicView.SetActive(image.gameObject, true);
                    _images[i] = image;
                }
                UpdateText(0, _images.Length);
                _currentItem.rectTransform.anchoredPosition3D = GetA3DPosition(0);
            }
        }

        /// <summary>
        /// Shows a one-based index over one plus the marker count, so UpdateText(2, 4) gives "3/5".
        /// </summary>
        private void UpdateText(int i, int t)
        {
            _statusText.text = string.Format("{0}/{1}", i+1, t+1);
        }

        public void UpdateData(int currentIndex, int total)
        {
            TrySetData(total);
            _indexToDraw = currentIndex;
        }

        public IEnumerator Redraw()
        {
            yield return StartCoroutine(RedrawInner(_indexToDraw));
        }

        private IEnumerator RedrawInner(int currentIndex)
        {
            _viruses.Sort((a, b) => a.rectTransform.anchoredPosition.x > b.rectTransform.anchoredPosition.x ? 1 : -1);

            foreach (var virus in _viruses)
            {
                BasicView.SetActive(virus.gameObject, false);
            }

            _viruses.Clear();

            int min = _currentIndex;
            int max = currentIndex;

            if (max < min)
            {
                int t = min;
                min = max;
                max = t;
            }

            // Markers after the lower index, up to and including the higher one, fade in one after
            // another. Basic nodes reach full opacity and others reach 0.25.
            for (int i = min + 1; i <= max; i++)
            {
                Image image = _images[i];
                BasicView.SetActive(image.gameObject, true);

                Color c = Color.white;
                c.a = 0;
                image.color = c;
                yield return StartCoroutine(AppearImage(image, Controllers.Logic.IsBasicNode(_model, i) ? 1 : 0.25f));
            }

            Vector2 p0 = _currentItem.rectTransform.anchoredPosition;

            foreach (var image in _viruses)
            {
                yield return new WaitForSeconds(VirusAppearTime / 4);

                Vector2 p1 = image.rectTransform.anchoredPosition;
                float x = Mathf.Lerp(p0.x, p1.x, 0.5f);
                image.rectTransform.anchoredPosition = new Vector2(x, p0.y);

                Color c = Color.white;
                c.a = 0;
                image.color = c;
                BasicView.SetActive(image.gameObject, true);
                StartCoroutine(AppearImage(image, 1f));
            }

            yield return StartCoroutine(MoveCurrentItem(_images[currentIndex].rectTransform.anchoredPosition3D));

            yield return new WaitForSeconds(AfterAnimationPauseTime);

            // For any target but 0, the marker jumps back to the start after the pause, while
            // _currentIndex still records the target.
            if (currentIndex != 0)
            {
                _currentItem.rectTransform.anchoredPosition3D = GetA3DPosition(0);

                _viruses.Sort((a, b) => a.rectTransform.anchoredPosition.x > b.rectTransform.anchoredPosition.x ? 1 : -1);

                foreach (var virus in _viruses)
                {
                    BasicView.SetActive(virus.gameObject, false);
                }

                _viruses.Clear();
            }

            _currentIndex = currentIndex;
        }

        private IEnumerator AppearImage(Image image, float targeta)
        {
            Color c = Color.white;
            c.a = 0;
            image.color = c;
            image.enabled = true;

            while (image.color.a != targeta)
            {
                // The step is targeta / VirusAppearTime per second, so any target alpha is reached
                // in about VirusAppearTime seconds. MoveTowards lands exactly on the target, which
                // ends the loop.
                c.a = Mathf.MoveTowards(c.a, targeta, (Time.smoothDeltaTime * targeta / VirusAppearTime));
                image.color = c;
                yield return new WaitForEndOfFrame();
            }
        }

        private IEnumerator MoveCurrentItem(Vector3 target)
        {
            Vector3 current = _currentItem.rectTransform.anchoredPosition3D;

            float dist = Vector3.Distance(target, current);
            while (target != current)
            {
                // Speed is the starting distance divided by PlayerMoveTime, so the move lasts
                // about PlayerMoveTime seconds.
                current = Vector3.MoveTowards(current, target, Time.smoothDeltaTime * dist / PlayerMoveTime);
                _currentItem.rectTransform.anchoredPosition3D = current;
                yield return new WaitForEndOfFrame();
            }

            UpdateText(_indexToDraw, _images.Length);
        }

        /// <summary>
        /// Maps a marker index to a point between Point0 and Point1, clamping indices outside the
        /// range. With five or more markers, the first sits on Point0 and the last on Point1; six
        /// markers give t = index / 5. With four or fewer, both ends are padded: four markers give
        /// t = 0.2, 0.4, 0.6 and 0.8.
        /// </summary>
        private Vector3 GetA3DPosition(int index)
        {
            int c = _images.Length - 1;
            int i = index;

            if (c <= 3)
            {
                c += 2;
                i += 1;
            }

            float t = (float)Mathf.Clamp(i, 0, c) / (float)c;
            return _p0.anchoredPosition3D + (_p1.anchoredPosition3D - _p0.anchoredPosition3D) * t;
        }
    }
}
