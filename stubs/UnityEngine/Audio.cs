// Stand-in for Unity: audio. Nothing is heard: a source plays a clip for the clip's length (unscaled time), then stops.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; } = 1f;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, mute;
        public bool playOnAwake = true;
        public float volume = 1f, pitch = 1f, maxDistance = 500f;
        public int priority = 128;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        [NonSerialized] bool playing;
        [NonSerialized] float startTime, playLength;
        /// <summary>The last clip started on this source, by Play or PlayOneShot (stand-in only, for the host).</summary>
        [NonSerialized] public AudioClip lastPlayed;

        public bool isPlaying => playing && (loop || Time.unscaledTime - startTime < playLength);
        public void Play() { if (clip != null) Start(clip); }
        public void PlayOneShot(AudioClip oneShot) { if (oneShot != null) Start(oneShot); }
        public void Stop() => playing = false;

        void Start(AudioClip c)
        {
            playing = true;
            lastPlayed = c;
            startTime = Time.unscaledTime;
            playLength = c.length / Math.Max(Math.Abs(pitch), 0.01f);
        }

        internal override void OnEngineEnable() { if (playOnAwake) Play(); }
        internal override void OnEngineDisable() => playing = false;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }

    public class AudioMixer : Object
    {
        readonly System.Collections.Generic.Dictionary<string, float> values = new System.Collections.Generic.Dictionary<string, float>();
        /// <summary>
        /// Any name is stored and true is returned, whereas Unity's AudioMixer returns false for a
        /// name that is not an exposed parameter.
        /// </summary>
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}
