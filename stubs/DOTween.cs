// Stand-in for DOTween (DG.Tweening), a tween library that this machine cannot have: a small working replacement
// for the calls the game makes. Tweens advance each frame on scaled time; a path is straight lines between its points.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear }
    public enum PathType { CatmullRom }
    public enum PathMode { Ignore }

    public abstract class Tween
    {
        internal object target;
        internal float elapsed, duration;
        internal bool killed;
        internal Action complete;

        internal abstract void Apply();

        internal static void Run(Action action)
        {
            try
            {
                action?.Invoke();
            }
            catch (Exception e)
            {
                Engine.Report(e);
            }
        }
    }

    public class Tweener : Tween
    {
        readonly Vector3[] points;
        readonly float[] distances;
        readonly Action<Vector3> set;
        Action<int> waypointChange;
        int reached = -1;

        internal Tweener(object target, Vector3[] points, float duration, Action<Vector3> set)
        {
            this.target = target;
            this.points = points;
            this.duration = duration;
            this.set = set;
            distances = new float[points.Length];
            for (int i = 1; i < points.Length; i++)
            {
                var d = points[i] - points[i - 1];
                distances[i] = distances[i - 1] + MathF.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
            }
        }

        /// <summary>
        /// The ease is ignored and motion stays linear in distance, unlike DOTween, where the ease
        /// (OutQuad by default) shapes the speed.
        /// </summary>
        public Tweener SetEase(Ease ease) => this;
        public Tweener OnComplete(Action action) { complete = action; return this; }
        public Tweener OnWaypointChange(Action<int> action) { waypointChange = action; return this; }

        // The time is shared out by segment length; each waypoint reached is told by its index, the start being 0.
        internal override void Apply()
        {
            float at = duration > 0 ? distances[^1] * elapsed / duration : distances[^1];
            int i = 1;
            while (i < points.Length - 1 && distances[i] < at) i++;
            float length = distances[i] - distances[i - 1];
            set(length > 0 ? Vector3.Lerp(points[i - 1], points[i], (at - distances[i - 1]) / length) : points[i]);
            while (reached + 1 < points.Length && distances[reached + 1] <= at && !killed)
            {
                reached++;
                Run(() => waypointChange?.Invoke(reached));
            }
        }
    }

    public class Sequence : Tween
    {
        readonly List<(float at, Action action)> callbacks = new();
        int done;

        public Sequence AppendInterval(float interval) { duration += interval; return this; }
        public Sequence AppendCallback(Action callback) { callbacks.Add((duration, callback)); return this; }

        internal override void Apply()
        {
            while (done < callbacks.Count && callbacks[done].at <= elapsed && !killed) Run(callbacks[done++].action);
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new();

        public static Sequence Sequence() => Add(new Sequence());

        internal static T Add<T>(T tween) where T : Tween
        {
            tweens.Add(tween);
            return tween;
        }

        // Drops the target's tweens without completing them.
        public static void Kill(object target)
        {
            foreach (var t in tweens.Where(t => Equals(t.target, target))) t.killed = true;
            tweens.RemoveAll(t => t.killed);
        }

        internal static void Update(float deltaTime)
        {
            foreach (var t in tweens.ToList())
            {
                if (t.killed) continue;
                t.elapsed = Math.Min(t.elapsed + deltaTime, t.duration);
                t.Apply();
                if (t.elapsed < t.duration || t.killed) continue;
                t.killed = true;
                tweens.Remove(t);
                Tween.Run(t.complete);
            }
        }
    }

    public static class TransformTweens
    {
        static Tweener Path(Transform t, Vector3 from, Vector3[] to, float duration, Action<Vector3> set) =>
            DOTween.Add(new Tweener(t, to.Prepend(from).ToArray(), duration, set));

        /// <summary>
        /// The start is read at the call, whereas DOTween reads it when the tween first updates.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 to, float duration) =>
            Path(t, t.position, new[] { to }, duration, p => t.position = p);

        public static Tweener DOLocalMoveX(this Transform t, float to, float duration) =>
            Path(t, t.localPosition, new[] { new Vector3(to, t.localPosition.y, t.localPosition.z) }, duration, p => t.localPosition = p);

        public static Tweener DOLocalMoveY(this Transform t, float to, float duration) =>
            Path(t, t.localPosition, new[] { new Vector3(t.localPosition.x, to, t.localPosition.z) }, duration, p => t.localPosition = p);

        public static Tweener DOPath(this Transform t, Vector3[] path, float duration, PathType pathType, PathMode pathMode, int resolution, Color gizmoColor) =>
            Path(t, t.position, path, duration, p => t.position = p);
    }
}
