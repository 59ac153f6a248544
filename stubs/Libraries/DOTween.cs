// Stand-in for the DOTween tweening library (DG.Tweening): a tween moves its value linearly
// from the start to the end value as the host's frames run, then calls OnComplete.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// DOTween's Ease enum has many more members than these seven, so code naming any other ease
    /// will not compile against this stub.
    /// </summary>
    public enum Ease { Linear, InQuad, OutQuad, InOutQuad, OutBack, InBack, OutBounce }

    public class Tween
    {
        internal static readonly List<Tween> Running = new List<Tween>();
        static Tween() { Engine.OnFrame += () => { foreach (var t in Running.ToArray()) t.Advance(Time.deltaTime); }; }

        internal float duration, elapsed, delay;
        internal Action<float> apply = p => { };
        internal Action onBegin = () => { };
        internal bool relative, started, finished;
        Action onComplete;

        internal Tween Start() { Running.Add(this); return this; }
        internal void Advance(float dt)
        {
            if (finished) return;
            if (!started) { started = true; onBegin(); }
            elapsed += dt;
            float p = duration <= 0 ? 1f : Math.Clamp((elapsed - delay) / duration, 0f, 1f);
            if (elapsed >= delay) apply(p);
            if (p >= 1f) Complete();
        }
        public void Complete()
        {
            if (finished) return;
            if (!started) { started = true; onBegin(); }
            apply(1f);
            finished = true;
            Running.Remove(this);
            onComplete?.Invoke();
        }
        public void Kill(bool complete = false) { if (complete) Complete(); finished = true; Running.Remove(this); }
        public Tween OnComplete(TweenCallback a) { onComplete += () => a(); return this; }
        /// <summary>
        /// The ease is ignored here and every tween runs linearly, unlike DOTween, which shapes a
        /// tween's progress by its ease and uses OutQuad when none is set.
        /// </summary>
        public Tween SetEase(Ease e) { return this; }
        public Tween SetDelay(float d) { delay = d; return this; }
        public Tween SetRelative(bool r = true) { relative = r; return this; }
        public Tween Play() { return this; }
        /// <summary>The object the tween animates, which DOKill finds it by.</summary>
        internal object target;
        internal Tween Of(object t) { target = t; return this; }
    }

    public delegate void TweenCallback();
    public delegate T DOGetter<T>();
    public delegate void DOSetter<T>(T v);

    public class Sequence : Tween
    {
        readonly List<(float at, Tween t)> parts = new List<(float, Tween)>();
        float lastStart;
        internal Sequence()
        {
            apply = p =>
            {
                float now = p * duration;
                foreach (var (at, t) in parts)
                    if (now >= at) { t.relative |= relative; t.Advance(now - at - t.elapsed); }
            };
        }
        public Sequence Insert(float at, Tween t) { Running.Remove(t); parts.Add((at, t)); duration = Math.Max(duration, at + t.duration + t.delay); return this; }
        public Sequence Join(Tween t) { return Insert(lastStart, t); }
        public Sequence Append(Tween t) { lastStart = duration; return Insert(duration, t); }
        public new Sequence SetRelative(bool r = true) { relative = r; return this; }
        public new Sequence Play() { return this; }
    }

    public static class DOTween
    {
        public static Sequence Sequence() { var s = new Sequence(); s.Start(); return s; }
        public static Tween To(DOGetter<Vector2> get, DOSetter<Vector2> set, Vector2 end, float duration)
        {
            var t = new Tween { duration = duration };
            Vector2 from = default(Vector2), to = end;
            t.onBegin = () => { from = get(); if (t.relative) to = from + end; };
            t.apply = p => set(from + (to - from) * p);
            return t.Start();
        }
        public static int CompleteAll(bool withCallbacks = false) { var all = Tween.Running.ToArray(); foreach (var t in all) t.Complete(); return all.Length; }

        internal static Tween Float(Func<float> get, Action<float> set, float end, float duration)
        {
            var t = new Tween { duration = duration };
            float from = 0, to = end;
            t.onBegin = () => { from = get(); if (t.relative) to = from + end; };
            t.apply = p => set(from + (to - from) * p);
            return t.Start();
        }
        internal static Tween Color(Func<Color> get, Action<Color> set, Color end, float duration)
        {
            var t = new Tween { duration = duration };
            Color from = default(Color);
            t.onBegin = () => from = get();
            t.apply = p => set(new Color(from.r + (end.r - from.r) * p, from.g + (end.g - from.g) * p, from.b + (end.b - from.b) * p, from.a + (end.a - from.a) * p));
            return t.Start();
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOFade(this Graphic g, float end, float d) { return DOTween.Float(() => g.color.a, a => g.color = new Color(g.color.r, g.color.g, g.color.b, a), end, d).Of(g); }
        public static Tween DOFade(this CanvasGroup g, float end, float d) { return DOTween.Float(() => g.alpha, a => g.alpha = a, end, d).Of(g); }
        public static Tween DOColor(this Graphic g, Color end, float d) { return DOTween.Color(() => g.color, c => g.color = c, end, d).Of(g); }
        public static Tween DOLocalMoveX(this Transform t, float end, float d) { return DOTween.Float(() => t.localPosition.x, v => t.localPosition = new Vector3(v, t.localPosition.y, t.localPosition.z), end, d).Of(t); }
        public static Tween DOLocalMoveY(this Transform t, float end, float d) { return DOTween.Float(() => t.localPosition.y, v => t.localPosition = new Vector3(t.localPosition.x, v, t.localPosition.z), end, d).Of(t); }
        public static Tween DOAnchorPosX(this RectTransform t, float end, float d) { return DOTween.Float(() => t.anchoredPosition.x, v => t.anchoredPosition = new Vector2(v, t.anchoredPosition.y), end, d).Of(t); }
        public static Tween DOAnchorPosY(this RectTransform t, float end, float d) { return DOTween.Float(() => t.anchoredPosition.y, v => t.anchoredPosition = new Vector2(t.anchoredPosition.x, v), end, d).Of(t); }
        public static Tween DOScale(this Transform t, Vector3 end, float d)
        {
            // Only x and y are tweened here, through a Vector2. The z component jumps straight to
            // end.z the first time the tween applies, whereas DOTween interpolates all three
            // components of the scale.
            return DOTween.To(() => t.localScale, v => t.localScale = new Vector3(v.x, v.y, t.localScale.z + (end.z - t.localScale.z)), end, d).Of(t);
        }
        public static Tween DOScale(this Transform t, float end, float d) { return t.DOScale(new Vector3(end, end, end), d); }
        /// <summary>Kills the running tweens of this target; the others run on.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            var tweens = Tween.Running.FindAll(t => t.target == target);
            foreach (var t in tweens) t.Kill(complete);
            return tweens.Count;
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tween DOFade(Image target, float endValue, float duration) { return target.DOFade(endValue, duration); }
    }
}
