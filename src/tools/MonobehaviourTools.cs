/*
 * Extension methods that defer a callback by seconds, by frames, or until a condition holds, each
 * by starting a coroutine on the given behaviour. Because that behaviour owns the coroutine,
 * destroying it or deactivating its game object stops the wait and the callback never runs. A null
 * callback is allowed and simply skipped.
 */
namespace quarefen.tools
{
    using System;
    using System.Collections;
    using UnityEngine;

    public static class MonobehaviourTools
    {
        public static void DelayInvoke(this MonoBehaviour mbh, Action callback, float delay)
        {
            mbh.StartCoroutine(DelayInvokeCoroutine(callback, delay));
        }

        private static IEnumerator DelayInvokeCoroutine(Action callback, float delay)
        {
            // WaitForSeconds counts scaled time, so a time scale of zero holds the callback back
            // indefinitely.
            yield return new WaitForSeconds(delay);

            if (callback != null) callback();
        }

        public static void DelayInvokeFrames(this MonoBehaviour mbh, Action callback, int frames)
        {
            mbh.StartCoroutine(DelayInvokeFramesCoroutine(callback, frames));
        }

        public static void DelayInvokeFrame(this MonoBehaviour mbh, Action callback)
        {
            mbh.StartCoroutine(DelayInvokeFramesCoroutine(callback, 1));
        }

        public static void DelayInvokeTwoFrames(this MonoBehaviour mbh, Action callback)
        {
            mbh.StartCoroutine(DelayInvokeFramesCoroutine(callback, 2));
        }

        /// <summary>
        /// With frames of zero or less the loop is skipped, and since StartCoroutine runs up to the
        /// first yield immediately, the callback runs before the caller's call returns. With 2, it
        /// runs two frames later.
        /// </summary>
        private static IEnumerator DelayInvokeFramesCoroutine(Action callback, int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                yield return null;
            }
            
            if (callback != null) callback();
        }

        public static void WaitUntil(this MonoBehaviour mbh, Func<bool> unblocked, Action callback)
        {
            mbh.StartCoroutine(WaitUntilCoroutine(unblocked, callback));
        }

        private static IEnumerator WaitUntilCoroutine(Func<bool> unblocked, Action callback)
        {
            // The predicate is tested before the first yield, so if it is already true the
            // callback runs synchronously. It is then tested once per frame. Unlike callback,
            // unblocked must not be null.
            while (!unblocked.Invoke())
            {
                yield return null;
            }

            if (callback != null) callback();
        }
    }
}
