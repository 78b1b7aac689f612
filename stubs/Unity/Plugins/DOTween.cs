// Stand-in for DOTween (DG.Tweening): a tween moves its value from start to end over its duration
// on the frame loop (linear easing) and then runs OnComplete; a Sequence plays its parts on one
// timeline. Tweens play from the frame after their creation without Play, as DOTween's autoplay
// does; the start value is read when a tween starts. A tween whose target was destroyed stops
// silently. FrameLoop.Reset kills every tween.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { Unset, Linear }
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }

    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool isRelative, unscaled, speedBased, started, active = true;
        internal TweenCallback onComplete;
        readonly int createdFrame = Time.frameCount;
        float elapsed, loopStart;
        int completedLoops;

        internal Tween(object target, float duration)
        {
            this.target = target;
            this.duration = duration;
            DOTween.tweens.Add(this);
        }

        internal bool TargetGone => target is Component c ? !c || !c.gameObject : target is UnityEngine.Object o && !o;

        /// <summary>Reads the start value; called once, when the tween starts.</summary>
        internal abstract void Startup();

        /// <summary>Sets the value at a time of one loop, from 0 to duration.</summary>
        internal abstract void Goto(float time, bool backwards);

        internal virtual void Rewind() { Goto(0f, false); }

        internal void Update(float dt)
        {
            if (createdFrame == Time.frameCount) return;
            if (TargetGone) { Kill(); return; }
            if (!started) { started = true; Startup(); }
            elapsed += dt;
            if (!PlayTo(elapsed)) return;
            Kill();
            onComplete?.Invoke();
        }

        /// <summary>Plays the loops up to the given time since the start; true once the last loop has ended.</summary>
        internal bool PlayTo(float time)
        {
            while (true)
            {
                bool backwards = loopType == LoopType.Yoyo && completedLoops % 2 == 1;
                float local = time - loopStart;
                if (local < duration) { Goto(backwards ? duration - local : local, backwards); return false; }
                Goto(backwards ? 0f : duration, backwards);
                completedLoops++;
                loopStart += duration;
                if (loops >= 0 && completedLoops >= loops) return true;
                if (loopType == LoopType.Restart) Rewind(); else NextLoop();
                if (duration <= 0f) return false;
            }
        }

        internal virtual void NextLoop() { }

        internal void ResetLoops() { elapsed = loopStart = 0f; completedLoops = 0; }

        internal void Kill() { active = false; DOTween.tweens.Remove(this); }
    }

    public class Tweener : Tween
    {
        readonly Action<Tweener> startup;
        readonly Action<float> apply;

        internal Tweener(object target, float duration, Action<Tweener> startup, Action<float> apply) : base(target, duration)
        {
            this.startup = startup;
            this.apply = apply;
        }

        internal override void Startup() { startup(this); }

        internal override void Goto(float time, bool backwards) { apply(duration > 0f ? Mathf.Clamp01(time / duration) : 1f); }

        /// <summary>A tween from the getter's value at start to end (or start + end when relative).</summary>
        internal static Tweener Make<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add = null, Func<T, T, float> distance = null)
        {
            T from = default(T), to = end;
            return new Tweener(target, duration, t =>
            {
                from = get();
                to = t.isRelative && add != null ? add(from, end) : end;
                if (t.speedBased && distance != null) t.duration = t.duration > 0f ? distance(from, to) / t.duration : 0f;
            }, p => set(lerp(from, to, p)));
        }

        /// <summary>A tween that sets start + offset(progress); offset(1) is zero, so it ends where it started.</summary>
        internal static Tweener Around(object target, Func<Vector3> get, Action<Vector3> set, float duration, Func<float, Vector3> offset)
        {
            Vector3 from = Vector3.zero;
            return new Tweener(target, duration, t => from = get(), p => set(from + offset(p)));
        }

        /// <summary>A tween that adds its share of the change each frame, so several can act on one value.</summary>
        internal static Tweener By(object target, Vector3 by, float duration, Action<Vector3> add)
        {
            Vector3 applied = Vector3.zero;
            return new Tweener(target, duration, t => applied = Vector3.zero, p => { Vector3 now = by * p; add(now - applied); applied = now; });
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Part
        {
            public float start;
            public Tween tween;
            public TweenCallback callback;
            public bool done;
        }

        readonly List<Part> parts = new List<Part>();
        float lastInsert;

        internal Sequence() : base(null, 0f) { }

        internal Sequence Add(float at, Tween tween, TweenCallback callback)
        {
            lastInsert = at;
            if (tween != null)
            {
                tween.Kill(); // the sequence plays it from now on
                if (tween.loops < 0) tween.loops = 1;
                duration = Math.Max(duration, at + tween.duration * tween.loops);
            }
            int index = parts.FindIndex(p => p.start > at);
            parts.Insert(index < 0 ? parts.Count : index, new Part { start = at, tween = tween, callback = callback });
            return this;
        }

        internal Sequence Interval(float interval)
        {
            lastInsert = duration;
            duration += interval;
            return this;
        }

        internal float LastInsert => lastInsert;

        internal override void Startup() { }

        internal override void Goto(float time, bool backwards)
        {
            if (backwards)
            {
                for (int i = parts.Count - 1; i >= 0; i--)
                {
                    Tween t = parts[i].tween;
                    if (t != null && t.started && !t.TargetGone) t.Goto(Mathf.Clamp(time - parts[i].start, 0f, t.duration), false);
                }
                return;
            }
            bool end = time >= duration;
            foreach (Part part in parts.ToList())
            {
                if (time < part.start) break;
                if (part.done) continue;
                part.done = true;
                if (part.callback != null) { part.callback(); continue; }
                Tween t = part.tween;
                if (t.TargetGone) continue;
                if (!t.started) { t.started = true; t.Startup(); }
                if (t.PlayTo(end ? float.MaxValue : time - part.start)) t.onComplete?.Invoke();
                else part.done = false;
            }
        }

        internal override void Rewind()
        {
            for (int i = parts.Count - 1; i >= 0; i--)
            {
                Tween t = parts[i].tween;
                if (t != null && t.started && !t.TargetGone) { t.ResetLoops(); t.Goto(0f, false); }
            }
            NextLoop();
        }

        internal override void NextLoop()
        {
            foreach (Part part in parts) { part.done = false; part.tween?.ResetLoops(); }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        static DOTween() { FrameLoop.AddSystem(Update); }

        static void Update(float dt)
        {
            if (dt < 0f) { tweens.Clear(); return; }
            foreach (Tween t in tweens.ToList()) if (t.active) t.Update(t.unscaled ? Time.unscaledDeltaTime : dt);
        }

        /// <summary>
        /// Init does nothing in this stub and ignores every argument, whereas DOTween's Init
        /// applies the recycling, safe-mode and logging choices it is given.
        /// </summary>
        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) { }

        public static Sequence Sequence() { return new Sequence(); }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Tweener.Make(null, () => getter(), v => setter(v), endValue, duration, Mathf.Lerp, (a, b) => a + b);
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Tweener.Make(null, () => getter(), v => setter(v), endValue, duration, Vector3.Lerp, (a, b) => a + b, Vector3.Distance);
        }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// The ease is ignored in this stub, so every tween runs linearly, while DOTween shapes the
        /// progress with the chosen ease curve.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loopType = loopType; return t.SetLoops(loops); }
        /// <summary>
        /// In this stub only tweens built with an adder honour this: the To overloads and the move
        /// and scale shortcuts. Fades, colours, rotations, size and anchor tweens ignore it, while
        /// DOTween adds the end value to the start for them too.
        /// </summary>
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.isRelative = isRelative; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        /// <summary>
        /// In this stub only the Vector3 To and DOMove turn the set value into a speed, because
        /// only they are given a distance. The duration becomes the start-to-end distance divided
        /// by the set value, so 10 units at 5 gives 2 seconds. Other tweens keep the value as a
        /// plain duration, while DOTween reads it as units per second for them as well.
        /// </summary>
        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween { t.speedBased = isSpeedBased; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) { return s.Add(s.duration, t, null); }
        public static Sequence Join(this Sequence s, Tween t) { return s.Add(s.LastInsert, t, null); }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { return s.Add(atPosition, t, null); }
        public static Sequence AppendInterval(this Sequence s, float interval) { return s.Interval(interval); }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { return s.Add(s.duration, null, callback); }
    }

    public static class TweenExtensions
    {
        /// <summary>
        /// Play changes nothing in this stub, because tweens already play on their own and cannot
        /// be paused; DOTween's Play also resumes a paused tween.
        /// </summary>
        public static T Play<T>(this T t) where T : Tween { return t; }
        public static void Kill(this Tween t) { t.Kill(); }
        public static float Duration(this Tween t, bool includeLoops = true) { return !includeLoops ? t.duration : t.loops < 0 ? float.PositiveInfinity : t.duration * t.loops; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Tweener.Make(target, () => target.alpha, v => target.alpha = v, endValue, duration, Mathf.Lerp);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Tweener.Make(target, () => target.color.a, v => { Color c = target.color; c.a = v; target.color = c; }, endValue, duration, Mathf.Lerp);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return Tweener.Make(target, () => target.color, v => target.color = v, endValue, duration, Color.Lerp);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.Make(target, () => target.position, v => target.position = v, endValue, duration, Vector3.Lerp, (a, b) => a + b, Vector3.Distance);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return Tweener.Make(target, () => target.position.x, v => { Vector3 p = target.position; p.x = v; target.position = p; }, endValue, duration, Mathf.Lerp, (a, b) => a + b);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return Tweener.Make(target, () => target.position.y, v => { Vector3 p = target.position; p.y = v; target.position = p; }, endValue, duration, Mathf.Lerp, (a, b) => a + b);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.Make(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, Vector3.Lerp, (a, b) => a + b);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, Vector3.Lerp, (a, b) => a + b);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration) { return target.DOScale(Vector3.one * endValue, duration); }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Tweener.Make(target, () => target.localScale.y, v => { Vector3 s = target.localScale; s.y = v; target.localScale = s; }, endValue, duration, Mathf.Lerp, (a, b) => a + b);
        }

        /// <summary>
        /// The rotate mode is ignored here and in DOLocalRotate. The rotation always slerps to the
        /// target by the shortest way, so an end more than 180 degrees away turns the other way
        /// round, unlike DOTween's FastBeyond360 and axis-add modes.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Tweener.Make(target, () => target.rotation, v => target.rotation = v, Quaternion.Euler(endValue), duration, Quaternion.Slerp);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Tweener.Make(target, () => target.localRotation, v => target.localRotation = v, Quaternion.Euler(endValue), duration, Quaternion.Slerp);
        }

        public static Tweener DOBlendableMoveBy(this Transform target, Vector3 byValue, float duration)
        {
            return Tweener.By(target, byValue, duration, d => target.position = target.position + d);
        }

        public static Tweener DOBlendableRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Tweener.By(target, byValue, duration, d => target.rotation = Quaternion.Euler(d) * target.rotation);
        }

        public static Tweener DOBlendableLocalRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Tweener.By(target, byValue, duration, d => target.localRotation = Quaternion.Euler(d) * target.localRotation);
        }

        /// <summary>Swings the scale around its start value, vibrato times, dying out to the start value.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            // Elasticity is ignored in this stub. The swing is a sine with vibrato + 1 half-waves,
            // damped linearly to zero, while DOTween uses elasticity to set how far the punch
            // swings back past the start.
            return Tweener.Around(target, () => target.localScale, v => target.localScale = v, duration, p => punch * (Mathf.Sin(p * Mathf.PI * (vibrato + 1)) * (1f - p)));
        }

        /// <summary>Jumps the local position around its start in vibrato directions, fading out to the start.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f)
        {
            float seed = UnityEngine.Random.Range(0f, 360f);
            return Tweener.Around(target, () => target.localPosition, v => target.localPosition = v, duration, p =>
            {
                float angle = (seed + Mathf.FloorToInt(p * vibrato) * randomness * 1.618f) * Mathf.Deg2Rad;
                return new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f) * (strength * (1f - p));
            });
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return Tweener.Make(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, (a, b, p) => Vector3.Lerp(a, b, p));
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return Tweener.Make(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, (a, b, p) => Vector3.Lerp(a, b, p));
        }

        /// <summary>Kills the tweens playing on this target, without their OnComplete; returns how many.</summary>
        public static int DOKill(this Component target)
        {
            List<Tween> found = DOTween.tweens.Where(t => ReferenceEquals(t.target, target)).ToList();
            foreach (Tween t in found) t.Kill();
            return found.Count;
        }
    }
}
