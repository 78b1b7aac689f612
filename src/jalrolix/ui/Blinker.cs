/*
 * Blinks the Image on this object forever: 0.15 s fade in, 0.6 s visible, 0.15 s fade out and 0.2
 * s hidden, for 1.1 s per cycle.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.ui
{
    public class Blinker : MonoBehaviour
    {
        private void Start()
        {
            Image im = GetComponent<Image>();

            Sequence seq = DOTween.Sequence();
            seq.Append(im.DOFade(1, 0.15f));
            seq.AppendInterval(0.6f);
            seq.Append(im.DOFade(0, 0.15f));
            seq.AppendInterval(0.2f);
            seq.Play().SetLoops(-1);
        }
    }
}
