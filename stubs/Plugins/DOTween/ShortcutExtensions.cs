// Stands in for DOTween (Demigiant), written from the game's calls: the shortcuts that tween engine objects
// (Transform, Camera, SpriteRenderer, AudioSource), paths, punches and shakes, and DOKill.
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // ---- Transform: move, rotate, scale ----
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Tweener.Make(target, () => target.position, v => target.position = v, endValue, duration, Lerp(snapping));
        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            Tweener.Make(target, () => target.position.x, x => { var p = target.position; p.x = x; target.position = p; }, endValue, duration, Lerp1(snapping));
        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            Tweener.Make(target, () => target.position.y, y => { var p = target.position; p.y = y; target.position = p; }, endValue, duration, Lerp1(snapping));
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            Tweener.Make(target, () => target.localPosition.x, x => { var p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration, Lerp1(snapping));
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            Tweener.Make(target, () => target.localPosition.y, y => { var p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration, Lerp1(snapping));

        /// <summary>Turns to the rotation of those euler angles, the shortest way.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Tweener.Make(target, () => target.rotation, q => target.rotation = q, Quaternion.Euler(endValue), duration, Quaternion.SlerpUnclamped);
        /// <summary>
        /// mode is ignored in this stub, here as in DORotate above, so every rotation takes the
        /// shortest way to Quaternion.Euler(endValue); DOTween's FastBeyond360, WorldAxisAdd and
        /// LocalAxisAdd modes would instead spin past 360° or add the angles to the current
        /// rotation.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Tweener.Make(target, () => target.localRotation, q => target.localRotation = q, Quaternion.Euler(endValue), duration, Quaternion.SlerpUnclamped);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Tweener.Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, Lerp(false));
        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        public static Tweener DOScaleY(this Transform target, float endValue, float duration) =>
            Tweener.Make(target, () => target.localScale.y, y => { var s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration, Lerp1(false));

        // ---- Transform: path ----
        /// <summary>Moves through the waypoints (from where the target is when it starts) at an even speed, along straight
        /// lines or a Catmull-Rom spline; resolution is the samples per segment used to measure the curve.</summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            var t = new Tweener(target, duration);
            Path p = null;
            t.startup = () => p = new Path(target.position, path, pathType == PathType.CatmullRom, resolution);
            t.apply = k =>
            {
                target.position = p.At(k);
                if (t.lookAhead < 0f) return;
                Vector3 dir = p.At(Math.Min(k + t.lookAhead, 1f)) - p.At(Math.Min(k, 1f - t.lookAhead));
                if (dir.sqrMagnitude < 1e-10f) return;
                target.rotation = pathMode == PathMode.Sidescroller2D
                    ? Quaternion.Euler(0f, 0f, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg)
                    : Quaternion.LookRotation(dir, Vector3.up);
            };
            return t;
        }
        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) =>
            Offsets(target, duration, () => Punch(punch, duration, vibrato, elasticity), LocalRotation(target));
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) =>
            Offsets(target, duration, () => Punch(punch, duration, vibrato, elasticity), LocalScale(target));

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f,
            bool snapping = false, bool fadeOut = true) =>
            Offsets(target, duration, () => Shake(duration, Vector3.one * strength, vibrato, randomness, true, fadeOut), LocalPosition(target, snapping));
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f,
            bool snapping = false, bool fadeOut = true) =>
            Offsets(target, duration, () => Shake(duration, strength, vibrato, randomness, false, fadeOut), LocalPosition(target, snapping));
        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true) =>
            Offsets(target, duration, () => Shake(duration, strength, vibrato, randomness, false, fadeOut), LocalRotation(target));
        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool fadeOut = true) =>
            Offsets(target, duration, () => Shake(duration, Vector3.one * strength, vibrato, randomness, false, fadeOut), LocalScale(target));

        // ---- Camera ----
        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration) =>
            Tweener.Make(target, () => target.orthographicSize, v => target.orthographicSize = v, endValue, duration, Lerp1(false));
        /// <summary>Shakes the camera's local position in its xy plane.</summary>
        public static Tweener DOShakePosition(this Camera target, float duration, float strength = 3f, int vibrato = 10, float randomness = 90f, bool fadeOut = true) =>
            Offsets(target, duration, () => Shake(duration, Vector3.one * strength, vibrato, randomness, true, fadeOut), LocalPosition(target.transform, false));

        // ---- SpriteRenderer, AudioSource ----
        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration) =>
            Tweener.Make(target, () => target.color, c => target.color = c, endValue, duration, (a, b, p) => a + (b - a) * p);
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            Tweener.Make(target, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration, Lerp1(false));
        /// <summary>Tweens the volume.</summary>
        public static Tweener DOFade(this AudioSource target, float endValue, float duration) =>
            Tweener.Make(target, () => target.volume, v => target.volume = v, endValue, duration, Lerp1(false));

        // ---- kill ----
        /// <summary>Kills the tweens whose target is this component (complete: they jump to their end first). Returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        // ---- helpers ----
        internal static Func<float, float, float, float> Lerp1(bool snapping) =>
            snapping ? (a, b, p) => (float)Math.Round(a + (b - a) * p) : (a, b, p) => a + (b - a) * p;
        internal static Func<Vector3, Vector3, float, Vector3> Lerp(bool snapping) =>
            snapping ? (a, b, p) => Round(a + (b - a) * p) : (a, b, p) => a + (b - a) * p;
        static Vector3 Round(Vector3 v) => new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));

        /// <summary>A tween through offsets from the start value (made when it starts), back to offset zero.
        /// target gives begin (reads the start value) and apply (sets start + offset).</summary>
        static Tweener Offsets(object owner, float duration, Func<Vector3[]> makeOffsets, (Action begin, Action<Vector3> apply) target)
        {
            var t = new Tweener(owner, duration);
            Vector3[] points = null;
            t.startup = () => { target.begin(); points = makeOffsets(); };
            t.apply = p =>
            {
                if (p <= 0f || p >= 1f) { target.apply(Vector3.zero); return; }
                float x = p * points.Length;
                int k = Math.Min((int)x, points.Length - 1);
                Vector3 from = k == 0 ? Vector3.zero : points[k - 1];
                target.apply(from + (points[k] - from) * (x - k));
            };
            return t;
        }

        static (Action, Action<Vector3>) LocalPosition(Transform tr, bool snapping)
        {
            Vector3 start = default;
            return (() => start = tr.localPosition, o => tr.localPosition = o == Vector3.zero || !snapping ? start + o : Round(start + o));
        }
        static (Action, Action<Vector3>) LocalRotation(Transform tr)
        {
            Quaternion start = default;
            return (() => start = tr.localRotation, o => tr.localRotation = start * Quaternion.Euler(o));
        }
        static (Action, Action<Vector3>) LocalScale(Transform tr)
        {
            Vector3 start = default;
            return (() => start = tr.localScale, o => tr.localScale = start + o);
        }

        /// <summary>A punch: to punch, then back and forth past the start with shrinking swings (elasticity: how far past), then zero.</summary>
        static Vector3[] Punch(Vector3 punch, float duration, int vibrato, float elasticity)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            var points = new Vector3[n];
            for (int i = 0; i < n - 1; i++)
                points[i] = punch * ((1f - (float)i / (n - 1)) * (i % 2 == 0 ? 1f : -Mathf.Clamp01(elasticity)));
            return points;
        }

        /// <summary>A shake: vibrato random offsets a second, each turned from the last by 180° ± randomness
        /// (flat: in the xy plane), scaled by strength and (fadeOut) shrinking to nothing, then zero.</summary>
        static Vector3[] Shake(float duration, Vector3 strength, int vibrato, float randomness, bool flat, bool fadeOut)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            var points = new Vector3[n];
            float angle = Random.Range(0f, 360f);
            Vector3 dir = Random.insideUnitSphere.normalized;
            if (dir == Vector3.zero) dir = Vector3.up;
            for (int i = 0; i < n - 1; i++)
            {
                angle += 180f + Random.Range(-randomness, randomness);
                dir = flat
                    ? new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad), 0f)
                    : Quaternion.Euler(Random.Range(-randomness, randomness), Random.Range(-randomness, randomness), Random.Range(-randomness, randomness)) * -dir;
                points[i] = Vector3.Scale(dir, strength) * (fadeOut ? 1f - (float)i / (n - 1) : 1f);
            }
            return points;
        }
    }

    /// <summary>A path through points, measured so that a fraction of it is that fraction of its length.</summary>
    sealed class Path
    {
        readonly Vector3[] points;
        readonly bool curved;
        readonly List<(float u, float length)> table = new List<(float, float)>();

        public Path(Vector3 start, Vector3[] waypoints, bool curved, int resolution)
        {
            var list = new List<Vector3> { start };
            foreach (var w in waypoints ?? new Vector3[0])
                if ((w - list[list.Count - 1]).sqrMagnitude > 1e-8f) list.Add(w);
            points = list.ToArray();
            this.curved = curved;
            int steps = curved ? Math.Max(1, resolution) : 1;
            float length = 0f;
            Vector3 last = points[0];
            table.Add((0f, 0f));
            for (int s = 0; s < points.Length - 1; s++)
                for (int k = 1; k <= steps; k++)
                {
                    float u = s + (float)k / steps;
                    Vector3 p = Eval(u);
                    length += (p - last).magnitude;
                    last = p;
                    table.Add((u, length));
                }
        }

        /// <summary>The point at fraction perc of the path's length.</summary>
        public Vector3 At(float perc)
        {
            if (points.Length == 1 || perc <= 0f) return points[0];
            if (perc >= 1f) return points[points.Length - 1];
            float d = perc * table[table.Count - 1].length;
            int i = 1;
            while (i < table.Count - 1 && table[i].length < d) i++;
            var (u0, l0) = table[i - 1];
            var (u1, l1) = table[i];
            return Eval(l1 > l0 ? u0 + (u1 - u0) * (d - l0) / (l1 - l0) : u1);
        }

        /// <summary>The point at u = segment index + fraction: a straight line, or Catmull-Rom with the end points doubled.</summary>
        Vector3 Eval(float u)
        {
            int last = points.Length - 1;
            int s = Math.Min((int)u, last - 1);
            float t = u - s;
            Vector3 p1 = points[s], p2 = points[s + 1];
            if (!curved) return p1 + (p2 - p1) * t;
            Vector3 p0 = points[Math.Max(s - 1, 0)], p3 = points[Math.Min(s + 2, last)];
            return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (t * t) + (3f * p1 - p0 - 3f * p2 + p3) * (t * t * t));
        }
    }
}
