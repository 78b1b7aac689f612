/*
 * Moves a UI panel with DOTween between its home position and a spot one full screen length off to
 * any side. Start measures the parent canvas, records the current local position as home, and can
 * push the panel off-screen at once. Every slide then targets home, or home plus a full canvas
 * width or height, so repeated calls land on the same spot whatever the current position.
 */
using DG.Tweening;
using System;
using UnityEngine;

namespace quarefen.jalrolix.commons.ui
{
    public class SlidePanel : MonoBehaviour
    {
        [SerializeField] private bool hideOnAwake;
        [SerializeField] private SlideHideDirection hideOnAwakeSide;

        private Vector3 initialPos;

        /// <summary>
        /// When true, the tweens run on unscaled time and keep moving while Time.timeScale is 0.
        /// </summary>
        [SerializeField] private bool ignoreTimeScale;

        /// <summary>
        /// These are only defaults; Start replaces both with the parent canvas rect size.
        /// </summary>
        private float SCREEN_WIDTH = 1080;
        private float SCREEN_HEIGHT = 1920;
        [SerializeField] [Range(0, 3)] private float slideDuration = 0.3f;
        [SerializeField] private Ease slideEase = Ease.Linear;

        // Start is called before the first frame update
        void Start()
        {
            // The panel must sit under a Canvas; without one, canvas is null and the next line
            // throws.
            Canvas canvas = GetComponentInParent<Canvas>();
            SCREEN_WIDTH = ((RectTransform)canvas.transform).rect.width;
            SCREEN_HEIGHT = ((RectTransform)canvas.transform).rect.height;

            // Home is captured here, so a slide started before Start runs would target the zero
            // vector.
            initialPos = transform.localPosition;

            if (hideOnAwake)
            {
                // The offset uses width for left and right and height for up and down. For
                // example, Right on a 1080-wide canvas moves the panel from x=0 to x=1080.
                if (hideOnAwakeSide == SlideHideDirection.Left)
                    transform.localPosition += Vector3.left * SCREEN_WIDTH;
                else if (hideOnAwakeSide == SlideHideDirection.Right)
                    transform.localPosition += Vector3.right * SCREEN_WIDTH;
                else if (hideOnAwakeSide == SlideHideDirection.Up)
                    transform.localPosition += Vector3.up * SCREEN_HEIGHT;
                else if (hideOnAwakeSide == SlideHideDirection.Down)
                    transform.localPosition += Vector3.down * SCREEN_HEIGHT;
            }
        }

        /// <summary>
        /// ContextMenu exposes these overloads in the Inspector so slides can be tried in the
        /// editor.
        /// </summary>
        [ContextMenu("Slide In")]
        public void SlideIn()
        {
            SlideIn(null);
        }

        internal void SlideOut(SlideHideDirection slideHideDirection, Action callback)
        {
            // Values outside the four cases start no tween, and the callback never runs.
            switch (slideHideDirection)
            {
                case SlideHideDirection.Left:
                    SlideOutLeft(callback);
                    break;
                case SlideHideDirection.Right:
                    SlideOutRight(callback);
                    break;
                case SlideHideDirection.Up:
                    SlideOutUp(callback);
                    break;
                case SlideHideDirection.Down:
                    SlideOutDown(callback);
                    break;
            }
        }

        public void SlideIn(Action callback)
        {
            transform.DOLocalMove(initialPos, slideDuration).SetEase(slideEase).SetUpdate(ignoreTimeScale).OnComplete(() =>
            {
                if (callback != null) callback();
            });
        }

        [ContextMenu("Slide out left")]
        public void SlideOutLeft()
        {
            SlideOutLeft(null);
        }
        public void SlideOutLeft(Action callback)
        {
            transform.DOLocalMove(initialPos + Vector3.left * SCREEN_WIDTH, slideDuration).SetUpdate(ignoreTimeScale).SetEase(slideEase).OnComplete(() =>
            {
                if (callback != null) callback();
            });
        }

        [ContextMenu("Slide out right")]
        public void SlideOutRight()
        {
            SlideOutRight(null);
        }
        public void SlideOutRight(Action callback)
        {
            transform.DOLocalMove(initialPos + Vector3.right * SCREEN_WIDTH, slideDuration).SetUpdate(ignoreTimeScale).SetEase(slideEase).OnComplete(() =>
            {
                if (callback != null) callback();
            });
        }

        [ContextMenu("Slide out up")]
        public void SlideOutUp()
        {
            SlideOutUp(null);
        }
        public void SlideOutUp(Action callback)
        {
            transform.DOLocalMove(initialPos + Vector3.up * SCREEN_HEIGHT, slideDuration).SetUpdate(ignoreTimeScale).SetEase(slideEase).OnComplete(() =>
            {
                if (callback != null) callback();
            });
        }

        [ContextMenu("Slide out down")]
        public void SlideOutDown()
        {
            SlideOutDown(null);
        }
        public void SlideOutDown(Action callback)
        {
            transform.DOLocalMove(initialPos + Vector3.down * SCREEN_HEIGHT, slideDuration).SetUpdate(ignoreTimeScale).SetEase(slideEase).OnComplete(() =>
            {
                if (callback != null) callback();
            });
        }

    }
}
