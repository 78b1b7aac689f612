/*
 * Three tutorial arrows that start fully transparent and fade in or out one after another, calling
 * back when the last one finishes.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.main.ui.tuto
{
    public class PlayViewTuto : MonoBehaviour
    {
        [SerializeField]
        private Image pointsArrow, levelArrow, classementArrow;

        private void Start()
        {
            // Alpha zero hides the arrows until ShowArrows fades them in.
            pointsArrow.color = new Color(1, 1, 1, 0);
            levelArrow.color = new Color(1, 1, 1, 0);
            classementArrow.color = new Color(1, 1, 1, 0);
        }

        public void ShowArrows(Action callback)
        {
            var seq = DOTween.Sequence();
            // Appended tweens run in sequence, so showing takes 0.9 seconds in total.
            seq.Append(pointsArrow.DOFade(1, .3f));
            seq.Append(levelArrow.DOFade(1, .3f));
            seq.Append(classementArrow.DOFade(1, .3f));
            seq.Play().OnComplete(() =>
            {
                callback?.Invoke();
            });
        }

        public void HideArrows(Action callback)
        {
            var seq = DOTween.Sequence();
            // Hiding uses 0.1 seconds per arrow, 0.3 seconds in total.
            seq.Append(pointsArrow.DOFade(0, .1f));
            seq.Append(levelArrow.DOFade(0, .1f));
            seq.Append(classementArrow.DOFade(0, .1f));
            seq.Play().OnComplete(() =>
            {
                callback?.Invoke();
            });
        }
    }
}
