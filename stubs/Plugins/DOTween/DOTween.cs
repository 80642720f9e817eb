// Stands in for DOTween (Demigiant), written from the game's calls: the tween model (Tween, Tweener, Sequence),
// the DOTween/DOVirtual entry points, TweenParams and the settings/control extensions. The shortcuts are in ShortcutExtensions.cs.
// Tweens run in a hidden runner object's Update, starting on the frame after the one they were made in.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    using DG.Tweening.Core;

    public delegate void TweenCallback();

    /// <summary>The eases the game names, plus OutQuad, the ease of a tween that sets none.</summary>
    public enum Ease { Linear, OutQuad, InCubic, OutBack }
    public enum LoopType { Restart, Yoyo }
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Full3D, Sidescroller2D }
    public enum RotateMode { Fast }

    /// <summary>A running animation: a delay, then a duration played loops times (-1: for ever), then OnComplete and (autoKill) the kill.</summary>
    public abstract class Tween
    {
        const float Eps = 1e-5f;
        internal object target;
        internal float duration, delay, position;
        internal int loops = 1, loop = -1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal float overshoot = 1.70158f;
        internal bool independentUpdate, autoKill = true, active = true, started, completed, inSequence;
        internal readonly int createdFrame = Time.frameCount;
        internal TweenCallback onStart, onComplete;

        internal Tween(object target, float duration)
        {
            this.target = target;
            this.duration = Math.Max(0f, duration);
            DOTween.Add(this);
        }

        internal virtual void Startup() { }
        /// <summary>Sets the target for eased progress p of one loop (0 = start value, 1 = end value).</summary>
        internal abstract void Apply(float p);
        /// <summary>Forgets what a loop did (a Sequence's fired callbacks), before a restart.</summary>
        internal virtual void Rewind() { }
        internal float FullDuration => delay + duration * Math.Max(loops, 1);
        internal bool TargetGone => target is Object o && o == null;

        internal void Advance(float dt)
        {
            position += dt;
            Render(position);
        }

        /// <summary>Shows the tween at time pos since it began (its delay included); fires the callbacks it passes.</summary>
        internal void Render(float pos)
        {
            if (pos < delay || !active) return;
            if (!started)
            {
                started = true;
                Startup();
                DOTween.Call(onStart);
                if (!active) return;
            }
            float local = pos - delay;
            bool done = loops > 0 && local >= duration * loops - Eps;
            if (done && completed) return;
            int i = done ? loops - 1 : duration > 0f ? (int)(local / duration) : 0;
            float t = done || duration <= 0f ? 1f : local / duration - i;
            if (i > loop && loop >= 0)
            {
                ApplyLoop(loop, 1f);
                if (loopType == LoopType.Restart) Rewind();
            }
            loop = i;
            completed = false;
            ApplyLoop(i, t);
            if (!done || !active) return;
            completed = true;
            DOTween.Call(onComplete);
            if (autoKill && !inSequence) DoKill(false);
        }

        void ApplyLoop(int i, float t)
        {
            if (loopType == LoopType.Yoyo && i % 2 == 1) t = 1f - t;
            Apply(EaseValue(t));
        }

        float EaseValue(float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutBack: t -= 1f; return t * t * ((overshoot + 1f) * t + overshoot) + 1f;
                default: return -t * (t - 2f);
            }
        }

        internal void DoComplete()
        {
            if (!active || completed) return;
            if (loops < 0) loops = Math.Max(loop, 0) + 1;
            position = FullDuration;
            Render(position);
        }

        internal void DoKill(bool complete)
        {
            if (!active) return;
            if (complete) { DoComplete(); if (!active) return; }
            active = false;
            if (this is Sequence s) s.KillParts();
        }

        internal void DoRestart(bool includeDelay, float changeDelayTo)
        {
            if (!active) return;
            if (changeDelayTo >= 0f) delay = changeDelayTo;
            position = includeDelay ? 0f : delay;
            completed = false;
            loop = -1;
            Rewind();
            if (started) ApplyLoop(0, 0f);
        }
    }

    /// <summary>A tween of one value: startup reads the start value, apply sets the value for a progress.</summary>
    public class Tweener : Tween
    {
        internal Action startup, makeFrom;
        internal Action<float> apply;
        internal float lookAhead = -1f;

        internal Tweener(object target, float duration) : base(target, duration) { }
        internal override void Startup() => startup?.Invoke();
        internal override void Apply(float p) => apply?.Invoke(p);

        /// <summary>A tween from the value the target has when it starts to end (lerp gives the values between).</summary>
        internal static Tweener Make<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            T start = default, to = end;
            var t = new Tweener(target, duration);
            t.startup = () => start = get();
            t.apply = p => set(p == 1f ? to : p == 0f ? start : lerp(start, to, p));
            t.makeFrom = () => { to = get(); start = end; set(start); };
            return t;
        }
    }

    /// <summary>Tweens and callbacks laid on a timeline, played as one tween (its default ease is Linear).</summary>
    public sealed class Sequence : Tween
    {
        sealed class Item { public float at; public Tween tween; public TweenCallback callback; public bool fired; }
        readonly List<Item> items = new List<Item>();
        float lastAt;

        internal Sequence() : base(null, 0f) => ease = Ease.Linear;

        public Sequence Append(Tween t) => Insert(duration, t);
        public Sequence Join(Tween t) => Insert(lastAt, t);
        public Sequence Insert(float atPosition, Tween t)
        {
            if (t == null || !t.active || t.inSequence) return this;
            t.inSequence = true;
            DOTween.Remove(t);
            items.Add(new Item { at = atPosition, tween = t });
            lastAt = atPosition;
            duration = Math.Max(duration, atPosition + t.FullDuration);
            return this;
        }
        public Sequence AppendInterval(float interval)
        {
            duration += Math.Max(0f, interval);
            return this;
        }
        public Sequence AppendCallback(TweenCallback callback)
        {
            items.Add(new Item { at = duration, callback = callback });
            return this;
        }

        internal override void Apply(float p)
        {
            float time = Mathf.Clamp01(p) * duration;
            foreach (var item in items.ToArray())
            {
                if (!active) return;
                if (item.callback != null)
                {
                    if (time < item.at) item.fired = false;
                    else if (!item.fired) { item.fired = true; DOTween.Call(item.callback); }
                }
                else if (item.tween.active && item.tween.TargetGone) item.tween.active = false;
                else if (time >= item.at) item.tween.Render(time - item.at);
            }
        }

        internal void KillParts()
        {
            foreach (var item in items) if (item.tween != null) item.tween.active = false;
        }

        internal override void Rewind()
        {
            foreach (var item in items)
            {
                item.fired = false;
                if (item.tween == null) continue;
                item.tween.completed = false;
                item.tween.loop = -1;
                item.tween.Rewind();
            }
        }
    }

    /// <summary>Settings kept to give several tweens at once (SetAs).</summary>
    public class TweenParams
    {
        internal Ease ease = Ease.OutQuad;
        internal float? overshoot;
        internal bool independentUpdate;
        internal TweenCallback onComplete;

        public TweenParams SetEase(Ease ease, float? overshootOrAmplitude = null, float? period = null)
        {
            this.ease = ease;
            overshoot = overshootOrAmplitude;
            return this;
        }
        public TweenParams SetUpdate(bool isIndependentUpdate) { independentUpdate = isIndependentUpdate; return this; }
        public TweenParams OnComplete(TweenCallback action) { onComplete = action; return this; }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenRunner runner;
        static int checkedFrame = -1;

        public static Sequence Sequence() => new Sequence();

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) =>
            Tweener.Make(null, () => getter(), v => setter(v), endValue, duration, (a, b, p) => (int)Math.Round(a + (b - a) * (double)p));

        /// <summary>Kills the tweens whose target is that object; with complete, they jump to their end first. Returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            if (targetOrId == null) return 0;
            foreach (var t in tweens.ToArray())
                if (t.active && ReferenceEquals(t.target, targetOrId)) { t.DoKill(complete); n++; }
            return n;
        }

        /// <summary>Nothing is pooled here, so nothing to clear.</summary>
        public static void ClearCachedTweens() { }

        internal static void Add(Tween t)
        {
            EnsureRunner();
            tweens.Add(t);
        }
        internal static void Remove(Tween t) => tweens.Remove(t);

        internal static void Call(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static void EnsureRunner()
        {
            // A runner made while EngineHost.Reset() tore the world down is left out of the new one: replace it.
            if (runner != null && checkedFrame != Time.frameCount && runner.gameObject.activeInHierarchy)
            {
                checkedFrame = Time.frameCount;
                if (Array.IndexOf(Object.FindObjectsOfType<DOTweenRunner>(), runner) < 0)
                {
                    GameObject stale = runner.gameObject;
                    runner = null;
                    Object.DestroyImmediate(stale);
                }
            }
            if (runner != null) return;
            var go = new GameObject("[DOTween]");
            Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<DOTweenRunner>();
            checkedFrame = -1;
        }

        /// <summary>One frame: every tween made before this frame moves on by its delta time.</summary>
        internal static void Tick()
        {
            int frame = Time.frameCount;
            foreach (var t in tweens.ToArray())
            {
                if (!t.active) continue;
                if (t.TargetGone) { t.active = false; continue; }
                if (t.completed || t.createdFrame >= frame) continue;
                t.Advance(t.independentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
            }
            tweens.RemoveAll(t => !t.active);
        }

        /// <summary>The runner went with the world (EngineHost.Reset()): its tweens go silently too.</summary>
        internal static void RunnerDestroyed(DOTweenRunner r)
        {
            if (r != runner) return;
            runner = null;
            foreach (var t in tweens) t.active = false;
            tweens.Clear();
        }
    }

    /// <summary>The hidden object's behaviour that plays the tweens.</summary>
    sealed class DOTweenRunner : MonoBehaviour
    {
        void Update() => DOTween.Tick();
        void OnDestroy() => DOTween.RunnerDestroyed(this);
    }

    public static class DOVirtual
    {
        /// <summary>Calls callback after delay seconds (of real time unless ignoreTimeScale is false).</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true) =>
            new Tweener(null, delay) { onComplete = callback, independentUpdate = ignoreTimeScale, ease = Ease.Linear };
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops;
            t.loopType = loopType;
            return t;
        }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.independentUpdate = isIndependentUpdate; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T SetAs<T>(this T t, TweenParams tweenParams) where T : Tween
        {
            t.ease = tweenParams.ease;
            if (tweenParams.overshoot.HasValue) t.overshoot = tweenParams.overshoot.Value;
            t.independentUpdate = tweenParams.independentUpdate;
            t.onComplete = tweenParams.onComplete;
            return t;
        }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        /// <summary>Makes it a tween from the given value to the current one: the target jumps to the given value now.</summary>
        public static T From<T>(this T t) where T : Tweener
        {
            if (t.makeFrom != null && !t.started) { t.makeFrom(); t.startup = null; }
            return t;
        }

        /// <summary>On a DOPath tween: the target looks lookAhead (a fraction of the path) ahead along the path.</summary>
        public static Tweener SetLookAt(this Tweener t, float lookAhead)
        {
            t.lookAhead = Mathf.Clamp(lookAhead, 0.0001f, 0.9999f);
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>True until the tween is killed (a completed tween with autoKill off stays active).</summary>
        public static bool IsActive(this Tween t) => t != null && t.active;
        public static void Kill(this Tween t, bool complete = false) => t?.DoKill(complete);
        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1f) => t?.DoRestart(includeDelay, changeDelayTo);
        /// <summary>For a coroutine: waits until the tween completes or is killed.</summary>
        public static CustomYieldInstruction WaitForCompletion(this Tween t) => new WaitForTween(t);

        sealed class WaitForTween : CustomYieldInstruction
        {
            readonly Tween tween;
            public WaitForTween(Tween tween) => this.tween = tween;
            public override bool keepWaiting => tween != null && tween.active && !tween.completed;
        }
    }
}
