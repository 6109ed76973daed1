// Stand-in for DOTween (DG.Tweening): tweens, sequences and the shortcuts Jewel Block calls, written from the
// game's calls. A tween takes its start value when it starts (its first frame, or its turn in a sequence),
// moves to its end over its duration on the engine's frame clock with its ease, loops, and calls OnComplete.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, OutBack, OutQuad, OutCubic, InCirc }

    public enum RotateMode { Fast, FastBeyond360 }

    public enum PathType { CatmullRom }

    public enum PathMode { Full3D }

    public abstract class Tween
    {
        internal float duration;
        internal int loops = 1;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        /// <summary>What it moves: once that is destroyed the tween is killed, as in DOTween's safe mode.</summary>
        internal UnityEngine.Object target;
        internal float elapsed;
        private bool started;
        private bool completed;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        /// <summary>Puts the tween at time t after its start; true once it has ended.</summary>
        internal bool Goto(float t)
        {
            if (!started)
            {
                started = true;
                Begin();
            }
            bool done = t >= FullDuration;
            float loopTime = done || duration <= 0 ? duration : t % duration;
            Apply(duration <= 0 ? 1 : Evaluate(ease, loopTime / duration));
            if (done && !completed)
            {
                completed = true;
                onComplete?.Invoke();
            }
            return done;
        }

        internal void Rewind() => completed = false;

        protected abstract void Begin();

        protected abstract void Apply(float progress);

        private static float Evaluate(Ease ease, float p)
        {
            switch (ease)
            {
                case Ease.OutBack:
                    const float s = 1.70158f;
                    return (p - 1) * (p - 1) * ((s + 1) * (p - 1) + s) + 1;
                case Ease.OutQuad:
                    return -p * (p - 2);
                case Ease.OutCubic:
                    return (p - 1) * (p - 1) * (p - 1) + 1;
                case Ease.InCirc:
                    return 1 - (float)Math.Sqrt(1 - p * p);
                default:
                    return p;
            }
        }
    }

    public class Tweener : Tween
    {
        private readonly Func<Action<float>> begin;
        private Action<float> apply;

        /// <summary>begin reads the start value and hands back what sets the value for an eased progress.</summary>
        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> begin)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
            DOTweenComponent.Add(this);
        }

        protected override void Begin() => apply = begin();

        protected override void Apply(float progress) => apply(progress);
    }

    public class Sequence : Tween
    {
        private readonly List<(float start, Tween tween)> tweens = new List<(float, Tween)>();
        private float lastTime;

        /// <summary>
        /// A sequence here keeps the OutQuad ease every Tween starts with, so its whole timeline
        /// runs eased, unlike DOTween, where a sequence starts with Ease.Linear whatever the
        /// default.
        /// </summary>
        internal Sequence()
        {
            DOTweenComponent.Add(this);
        }

        /// <summary>The tween plays after those appended before it.</summary>
        public Sequence Append(Tween t)
        {
            DOTweenComponent.Remove(t);
            tweens.Add((duration, t));
            duration += t.FullDuration;
            return this;
        }

        protected override void Begin()
        {
        }

        protected override void Apply(float progress)
        {
            float time = progress * duration;
            if (time < lastTime)
            {
                foreach (var (_, t) in tweens) t.Rewind();
            }
            lastTime = time;
            foreach (var (start, t) in tweens)
            {
                if (time >= start) t.Goto(progress >= 1 ? t.FullDuration : Math.Min(time - start, t.FullDuration));
            }
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>-1 loops forever.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        private static float Lerp(float a, float b, float p) => a + (b - a) * p;

        public static Tweener DOMove(this Transform t, Vector3 end, float duration) =>
            new Tweener(t, duration, () => { Vector3 s = t.position; return p => t.position = Vector3.LerpUnclamped(s, end, p); });

        public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration) =>
            new Tweener(t, duration, () => { Vector3 s = t.localPosition; return p => t.localPosition = Vector3.LerpUnclamped(s, end, p); });

        public static Tweener DOLocalMoveX(this Transform t, float end, float duration) =>
            new Tweener(t, duration, () => { float s = t.localPosition.x; return p => t.localPosition = new Vector3(Lerp(s, end, p), t.localPosition.y, t.localPosition.z); });

        public static Tweener DOLocalMoveY(this Transform t, float end, float duration) =>
            new Tweener(t, duration, () => { float s = t.localPosition.y; return p => t.localPosition = new Vector3(t.localPosition.x, Lerp(s, end, p), t.localPosition.z); });

        public static Tweener DOScale(this Transform t, float end, float duration) =>
            new Tweener(t, duration, () => { Vector3 s = t.localScale; return p => t.localScale = Vector3.LerpUnclamped(s, new Vector3(end, end, end), p); });

        public static Tweener DOScaleX(this Transform t, float end, float duration) =>
            new Tweener(t, duration, () => { float s = t.localScale.x; return p => t.localScale = new Vector3(Lerp(s, end, p), t.localScale.y, t.localScale.z); });

        public static Tweener DOScaleY(this Transform t, float end, float duration) =>
            new Tweener(t, duration, () => { float s = t.localScale.y; return p => t.localScale = new Vector3(t.localScale.x, Lerp(s, end, p), t.localScale.z); });

        /// <summary>Fast turns the shortest way to the end angles; FastBeyond360 turns all the way to them.</summary>
        public static Tweener DOLocalRotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast) =>
            new Tweener(t, duration, () =>
            {
                Vector3 s = t.localEulerAngles;
                Vector3 e = mode == RotateMode.FastBeyond360 ? end : s + new Vector3(Shortest(end.x - s.x), Shortest(end.y - s.y), Shortest(end.z - s.z));
                return p => t.localEulerAngles = Vector3.LerpUnclamped(s, e, p);
            });

        private static float Shortest(float delta) => ((delta % 360) + 540) % 360 - 180;

        /// <summary>From where the transform is, through the waypoints on a Catmull-Rom curve.</summary>
        public static Tweener DOPath(this Transform t, Vector3[] path, float duration, PathType pathType, PathMode pathMode) =>
            new Tweener(t, duration, () =>
            {
                var points = new List<Vector3> { t.position };
                points.AddRange(path);
                // Progress is shared evenly between waypoint segments, so each takes the same time
                // whatever its length, unlike DOTween, which moves along a path at constant speed
                // by its length.
                return p => t.position = CatmullRom(points, Math.Clamp(p, 0, 1));
            });

        private static Vector3 CatmullRom(List<Vector3> points, float p)
        {
            int segments = points.Count - 1;
            int i = Math.Min((int)(p * segments), segments - 1);
            float u = p * segments - i;
            Vector3 p0 = points[Math.Max(i - 1, 0)], p1 = points[i], p2 = points[i + 1], p3 = points[Math.Min(i + 2, segments)];
            return (p1 * 2 + (p2 - p0) * u + (p0 * 2 - p1 * 5 + p2 * 4 - p3) * (u * u) + (p1 * 3 - p0 - p2 * 3 + p3) * (u * u * u)) * 0.5f;
        }

        public static Tweener DOFade(this Image image, float end, float duration) =>
            new Tweener(image, duration, () =>
            {
                Color s = image.color;
                return p => image.color = new Color(s.r, s.g, s.b, Lerp(s.a, end, p));
            });
    }
}

namespace DG.Tweening.Core
{
    /// <summary>The hidden object whose Update moves every playing tween on, as DOTween's own does.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenComponent instance;

        internal static void Add(Tween t)
        {
            if (instance == null) instance = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
            tweens.Add(t);
        }

        internal static void Remove(Tween t) => tweens.Remove(t);

        private void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!tweens.Contains(t)) continue;
                t.elapsed += Time.deltaTime;
                if ((t.target is UnityEngine.Object o && o == null) || t.Goto(t.elapsed)) tweens.Remove(t);
            }
        }
    }
}
