// Stand-in for Unity: Animator and the legacy Animation. State holders: parameters, and the state that Play or a trigger set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public struct AnimatorStateInfo
    {
        internal string name;
        internal float start;
        public int shortNameHash => Animator.StringToHash(name ?? "");
        public bool IsName(string n) => name == n;
        public float normalizedTime => Time.time - start;
    }

    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        [NonSerialized] AnimatorStateInfo current;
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
        public void SetInteger(string name, int value) => parameters[StringToHash(name)] = value;
        public int GetInteger(string name) => parameters.TryGetValue(StringToHash(name), out var v) && v is int i ? i : 0;
        public void SetTrigger(string name) { parameters[StringToHash(name)] = true; SetState(name); }
        public void SetTrigger(int id) => parameters[id] = true;
        public void ResetTrigger(string name) => parameters[StringToHash(name)] = false;
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => SetState(stateName);
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => current;

        void SetState(string state) => current = new AnimatorStateInfo { name = state, start = Time.time };
    }

    public class AnimationClip : Object
    {
        public float length = 1f;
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
        public float speed = 1f;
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
