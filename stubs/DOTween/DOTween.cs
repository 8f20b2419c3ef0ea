// Stands in for DOTween (DG.Tweening): a tween starts playing at once and, in the frame loop
// (UnityEngine.PlayerLoop.OnFrame, by Time.deltaTime), moves its value from where it was to the end
// value over its duration with its ease, then calls OnComplete (after the last loop) and is gone.
// A tween whose target is destroyed or whose setter throws is dropped, as in DOTween's safe mode.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    using DG.Tweening.Core;

    public delegate void TweenCallback();
    public enum Ease { Linear, InSine, OutSine, InOutSine, OutQuad }
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }

    public abstract class Tween
    {
        public TweenCallback onComplete;
        internal float duration, elapsed;
        internal int loops = 1, loopsDone;
        internal Ease ease = Ease.OutQuad;
        internal bool playing = true, started;

        /// <summary>Sets the target for eased progress p (0 at the start, 1 at the end).</summary>
        internal virtual void Apply(float p) { }
        internal virtual void Begin() { }
        internal virtual bool TargetGone { get { return false; } }

        internal void Step(float dt)
        {
            if (!started) { started = true; Begin(); }
            elapsed += dt;
            bool done = elapsed >= duration;
            Apply(Evaluate(ease, duration <= 0 ? 1f : Mathf.Clamp01(elapsed / duration)));
            if (!done) return;
            loopsDone++;
            if (loops < 0 || loopsDone < loops) { elapsed = 0; return; }
            DOTween.Remove(this);
            if (onComplete != null) onComplete();
        }

        static float Evaluate(Ease e, float t)
        {
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
                case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2f);
                case Ease.InOutSine: return (1f - Mathf.Cos(t * Mathf.PI)) / 2f;
                default: return t * (2f - t);
            }
        }
    }

    public class Tweener : Tween { }

    public sealed class Sequence : Tween { internal Sequence() { } }

    sealed class FloatTweener : Tweener
    {
        readonly DOGetter<float> getter;
        readonly DOSetter<float> setter;
        readonly float end;
        float start;

        internal FloatTweener(DOGetter<float> getter, DOSetter<float> setter, float end) { this.getter = getter; this.setter = setter; this.end = end; }
        internal override void Begin() { start = getter(); }
        internal override void Apply(float p) { setter(start + (end - start) * p); }
    }

    sealed class PathTweener : Tweener
    {
        readonly Transform target;
        readonly PathType type;
        readonly Vector3[] points;
        readonly float[] reach;

        internal PathTweener(Transform target, Vector3[] path, PathType type)
        {
            this.target = target; this.type = type;
            points = new Vector3[path.Length + 1];
            reach = new float[path.Length + 1];
            Array.Copy(path, 0, points, 1, path.Length);
        }

        internal override bool TargetGone { get { return target == null; } }

        /// <summary>The path starts where the target is; each point is reached at its share of the length.</summary>
        internal override void Begin()
        {
            points[0] = target.position;
            for (int i = 1; i < points.Length; i++) reach[i] = reach[i - 1] + Vector3.Distance(points[i - 1], points[i]);
        }

        internal override void Apply(float p)
        {
            int n = points.Length - 1;
            if (n <= 0) return;
            float d = p * reach[n];
            int i = 0;
            while (i < n - 1 && reach[i + 1] < d) i++;
            float len = reach[i + 1] - reach[i];
            float t = len > 0 ? Mathf.Clamp01((d - reach[i]) / len) : 1f;
            Vector3 a = points[i], b = points[i + 1];
            if (type == PathType.Linear) { target.position = Vector3.Lerp(a, b, t); return; }
            Vector3 p0 = points[Mathf.Max(i - 1, 0)], p3 = points[Mathf.Min(i + 2, n)];
            float t2 = t * t, t3 = t2 * t;
            target.position = 0.5f * (2f * a + (b - p0) * t + (2f * p0 - 5f * a + 4f * b - p3) * t2 + (3f * a - p0 - 3f * b + p3) * t3);
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> active = new List<Tween>();
        static bool hooked;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(new FloatTweener(getter, setter, endValue), duration);
        }

        internal static T Add<T>(T t, float duration) where T : Tween
        {
            t.duration = duration;
            active.Add(t);
            if (!hooked) { hooked = true; PlayerLoop.OnFrame += Frame; PlayerLoop.Cleared += active.Clear; }
            return t;
        }

        internal static void Remove(Tween t) { active.Remove(t); }

        static void Frame()
        {
            foreach (Tween t in active.ToArray())
            {
                if (!active.Contains(t) || !t.playing) continue;
                if (t.TargetGone) { active.Remove(t); continue; }
                try { t.Step(Time.deltaTime); }
                catch (Exception e) { active.Remove(t); Debug.LogException(e); }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            return DOTween.Add(new PathTweener(target, path, pathType), duration);
        }
    }

    /// <summary>Settings; like DOTween's, each passes a null tween through untouched.</summary>
    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease; return t; }
        /// <summary>-1 loops for ever; 0 and 1 play once.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween { if (t != null) t.loops = loops == 0 ? 1 : loops; return t; }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween { if (t != null) t.playing = true; return t; }
    }
}
