// Stand-in for Unity: Animator and the legacy Animation. State holders: parameters, and the state that Play or a trigger set;
// an Animator plays its state's clip: its events and its transform curves.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// The enum's only member has the value 0, so every Animator's updateMode starts as
    /// UnscaledTime and its clips ignore Time.timeScale. In Unity an Animator starts in Normal
    /// mode, which follows timeScale.
    /// </summary>
    public enum AnimatorUpdateMode { UnscaledTime }

    public struct AnimatorStateInfo
    {
        internal string name;
        internal float start;
        public bool IsName(string n) => name == n;
    }

    /// <summary>
    /// The states and their clips (Unity's editor builds this as an AnimatorController; the host gives the clips here).
    /// Each clip is a state of its name; the first is the default state.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        readonly AnimationClip[] clips;
        readonly List<(string state, StateMachineBehaviour behaviour)> behaviours = new List<(string, StateMachineBehaviour)>();
        public RuntimeAnimatorController(params AnimationClip[] states) => clips = states;
        public AnimationClip[] animationClips => (AnimationClip[])clips.Clone();
        internal AnimationClip Find(string state) => Array.Find(clips, c => c != null && c.name == state);
        internal string DefaultState => clips.FirstOrDefault(c => c != null)?.name;

        /// <summary>Puts a state machine behaviour on a state (in Unity, set on the state in the controller asset).</summary>
        public void AddBehaviour(string state, StateMachineBehaviour behaviour) => behaviours.Add((state, behaviour));
        internal IEnumerable<StateMachineBehaviour> BehavioursOf(string state) =>
            behaviours.Where(b => b.state == state).Select(b => b.behaviour).ToArray();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    /// <summary>Told by the Animator when its state is entered or left.</summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        static readonly List<Animator> playing = new List<Animator>();
        static Animator()
        {
            EngineHost.AddFrameHook(() => { foreach (var a in playing.ToArray()) a.Advance(); });
            EngineHost.ResetHooks += playing.Clear;
        }

        [NonSerialized] readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        [NonSerialized] AnimatorStateInfo current;
        [NonSerialized] AnimationClip clip;
        [NonSerialized] float clipTime;
        public RuntimeAnimatorController runtimeAnimatorController;
        public AnimatorUpdateMode updateMode;
        public float speed = 1f;

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name) h = (h ^ c) * 16777619;
                return h;
            }
        }

        public void SetBool(string name, bool value) => parameters[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => parameters[id] = value;
        public bool GetBool(string name) => parameters.TryGetValue(StringToHash(name), out var v) && v is bool b && b;
        public void SetFloat(string name, float value) => parameters[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => parameters[id] = value;
        public float GetFloat(string name) => parameters.TryGetValue(StringToHash(name), out var v) && v is float f ? f : 0f;
        /// <summary>
        /// A trigger here also jumps straight to the state that has the trigger's own name, even
        /// when no such state exists. In Unity a trigger only sets a parameter that the
        /// controller's transitions read.
        /// </summary>
        public void SetTrigger(string name) { parameters[StringToHash(name)] = true; SetState(name); }
        /// <summary>
        /// Unlike the string overload, this one only sets the parameter and changes no state; in
        /// Unity both overloads behave alike.
        /// </summary>
        public void SetTrigger(int id) => parameters[id] = true;
        public void ResetTrigger(string name) => parameters[StringToHash(name)] = false;
        /// <summary>
        /// The layer and normalizedTime are ignored, so the state always starts from its clip's
        /// beginning; Unity starts it at the normalized time given.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => SetState(stateName);
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => current;

        void SetState(string state)
        {
            AnimatorStateInfo previous = current;
            current = new AnimatorStateInfo { name = state, start = Time.time };
            clip = runtimeAnimatorController?.Find(state);
            clipTime = 0f;
            if (runtimeAnimatorController == null) return;
            if (previous.name != null)
                foreach (var b in runtimeAnimatorController.BehavioursOf(previous.name)) b.OnStateExit(this, previous, 0);
            foreach (var b in runtimeAnimatorController.BehavioursOf(state)) b.OnStateEnter(this, current, 0);
        }

        internal override void OnEngineEnable()
        {
            playing.Add(this);
            AnimationClip first = runtimeAnimatorController?.animationClips.FirstOrDefault();
            // Enabling again keeps whatever state the Animator had. By default Unity resets an
            // Animator to its default state when it is disabled.
            if (current.name == null && first != null) SetState(first.name);
        }
        internal override void OnEngineDisable() => playing.Remove(this);
        internal override void Destroyed() => playing.Remove(this);

        /// <summary>Plays the current state's clip on: its curves set the transforms, its events are sent to the object as their times pass.</summary>
        void Advance()
        {
            if (clip == null || !isActiveAndEnabled) return;
            float from = clipTime;
            clipTime += (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
            AnimationClip playingClip = clip;
            playingClip.Apply(transform, Math.Min(clipTime, playingClip.length));
            foreach (var e in playingClip.events)
            {
                if (clip != playingClip || !isActiveAndEnabled) return;
                if (e.time > from && e.time <= clipTime || from == 0f && e.time == 0f) Send(e);
            }
            if (clip != playingClip || clipTime < playingClip.length) return;
            // At its end a clip loops, or its state goes back to the default state (an exit-time transition).
            if (playingClip.isLooping && playingClip.length > 0f) clipTime -= playingClip.length;
            else if (current.name != runtimeAnimatorController.DefaultState) SetState(runtimeAnimatorController.DefaultState);
        }

        void Send(AnimationEvent e)
        {
            bool received = false;
            foreach (var mb in gameObject.GetComponents<MonoBehaviour>())
            {
                var m = MonoBehaviour.Methods(mb.GetType(), e.functionName).FirstOrDefault();
                if (m == null) continue;
                received = true;
                var ps = m.GetParameters();
                object arg = ps.Length == 0 ? null : ps[0].ParameterType == typeof(string) ? e.stringParameter
                    : ps[0].ParameterType == typeof(float) ? e.floatParameter : ps[0].ParameterType == typeof(int) ? (object)e.intParameter
                    : ps[0].ParameterType == typeof(AnimationEvent) ? e : e.objectReferenceParameter;
                mb.CallMessage(e.functionName, arg);
            }
            if (!received) Debug.LogError($"'{name}' AnimationEvent '{e.functionName}' has no receiver!");
        }
    }

    public sealed class AnimationEvent
    {
        public string functionName;
        public float time;
        public string stringParameter;
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;
    }

    public class AnimationClip : Object
    {
        [NonSerialized] readonly List<AnimationEvent> eventList = new List<AnimationEvent>();
        [NonSerialized] readonly List<(string path, int axis, AnimationCurve curve)> scaleCurves = new List<(string, int, AnimationCurve)>();
        public float length = 1f;
        public bool isLooping;
        public AnimationEvent[] events => eventList.ToArray();
        public void AddEvent(AnimationEvent evt) => eventList.Add(evt);

        /// <summary>Animates a property of the object at relativePath ("" for the animator's own); here only a Transform's localScale.x, .y or .z.</summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            int axis = Array.IndexOf(new[] { "localScale.x", "localScale.y", "localScale.z" }, propertyName);
            if (type != typeof(Transform) || axis < 0) throw new NotSupportedException($"the stand-in's clips animate only a Transform's localScale, not {type.Name}.{propertyName}");
            scaleCurves.Add((relativePath, axis, curve));
        }

        internal void Apply(Transform root, float time)
        {
            foreach (var (path, axis, curve) in scaleCurves)
            {
                Transform target = path == "" ? root : root.Find(path);
                if (target == null) continue;
                Vector3 scale = target.localScale;
                scale[axis] = curve.Evaluate(time);
                target.localScale = scale;
            }
        }
    }

    /// <summary>The straight curve that AnimationCurve.Linear makes, held at its end values outside its times.</summary>
    public class AnimationCurve
    {
        readonly float timeStart, valueStart, timeEnd, valueEnd;
        AnimationCurve(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            this.timeStart = timeStart; this.valueStart = valueStart; this.timeEnd = timeEnd; this.valueEnd = valueEnd;
        }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(timeStart, valueStart, timeEnd, valueEnd);
        public float Evaluate(float time) => Mathf.Lerp(valueStart, valueEnd, Mathf.InverseLerp(timeStart, timeEnd, time));
    }

    public class AnimationState
    {
        internal float start = float.NegativeInfinity;
        internal AnimationClip clip;
        public float length => clip != null ? clip.length : 0f;
        public float normalizedTime
        {
            get => length > 0f ? Math.Min((Time.time - start) / length, 1f) : 1f;
            set => start = Time.time - value * length;
        }
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public AnimationClip[] clips = new AnimationClip[0];
        [NonSerialized] readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        [NonSerialized] AnimationState playing;

        public AnimationState this[string name]
        {
            get
            {
                if (states.TryGetValue(name, out var s)) return s;
                AnimationClip c = Array.Find(clips, x => x != null && x.name == name) ?? (clip != null && clip.name == name ? clip : null);
                return c == null ? null : states[name] = new AnimationState { clip = c };
            }
        }
        public bool isPlaying => playing != null && playing.normalizedTime < 1f;
        public bool Play() => clip != null && Play(clip.name);
        /// <summary>
        /// Play only records a start time: the clip's curves are never applied and its events are
        /// never sent, unlike Unity's legacy Animation. Only isPlaying and normalizedTime show that
        /// it is playing.
        /// </summary>
        public bool Play(string name)
        {
            var s = this[name];
            if (s == null) return false;
            s.start = Time.time;
            playing = s;
            return true;
        }
    }
}
