/*
 * Runs a loading indicator over six images tinted with cardColor, keeping two neighbouring images
 * lit and moving that pair around the ring. OnEnable makes every image transparent and builds a
 * looping sequence, and OnDisable kills it.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadingFiller : MonoBehaviour
{
    /// <summary>
    /// Must hold at least six images, because indices 0 to 5 are animated; any extra entries are
    /// only made transparent.
    /// </summary>
    [SerializeField] private List<Image> deltas;
    [SerializeField] [Range(0, 2)] private float animationTime;
    [SerializeField] private Color cardColor;
    private Sequence s;

    private void OnEnable()
    {
        s = DOTween.Sequence();
        foreach (Image image in deltas)
        {
            image.color = new Color(cardColor.r, cardColor.g, cardColor.b, 0);
        }

        // Lights images 5 and 4 almost instantly, so the first step starts from a lit pair.
        s.Append(deltas[5].DOFade(1, 0.01f));
        s.Append(deltas[4].DOFade(1, 0.01f));

        // Each step fades in the next image while the older of the two lit images fades out. One
        // loop lasts 6 × animationTime + 0.02 s, so an animationTime of 0.5 gives 3.02 s.
        s.Append(deltas[0].DOFade(1, animationTime));
        s.Join(deltas[4].DOFade(0, animationTime));

        s.Append(deltas[1].DOFade(1, animationTime));
        s.Join(deltas[5].DOFade(0, animationTime));

        s.Append(deltas[2].DOFade(1, animationTime));
        s.Join(deltas[0].DOFade(0, animationTime));

        s.Append(deltas[3].DOFade(1, animationTime));
        s.Join(deltas[1].DOFade(0, animationTime));

        s.Append(deltas[4].DOFade(1, animationTime));
        s.Join(deltas[2].DOFade(0, animationTime));

        s.Append(deltas[5].DOFade(1, animationTime));
        s.Join(deltas[3].DOFade(0, animationTime));

        // Infinite loop; a new sequence is built on every enable and killed on disable.
        s.Play().SetLoops(-1);
    }

    private void OnDisable()
    {
        s.Kill();
    }
}
