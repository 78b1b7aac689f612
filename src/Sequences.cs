/*
 * Plays a sequence on target: it rises while turning, then squashes, and the whole run yoyoes over
 * four loops.
 */
using UnityEngine;
using DG.Tweening;

public class Sequences : MonoBehaviour
{
    public Transform target;

    void Start()
    {
        var mySequence = DOTween.Sequence();

        mySequence.Append(target.DOMoveY(2, 1));
        mySequence.Join(target.DORotate(new Vector3(0, 135, 0), 1));
        mySequence.Append(target.DOScaleY(0.2f, 1));

        // This is added last so Duration() already reads 2 seconds, which lets the X shift span
        // the whole run from time 0.
        mySequence.Insert(0, target.DOMoveX(4, mySequence.Duration()).SetRelative());

        mySequence.SetLoops(4, LoopType.Yoyo);
    }
}
