/*
 * Central audio helper: one instance, reachable through Instance, routes sounds into mixer groups.
 * It drives exposed mixer volume parameters from the sound and music settings and from the pause
 * state. A setting value v maps to -80 + 80 * v dB. Music is further scaled by a per-level factor
 * from SetSoundsOnLevel. One-shot sounds get their own AudioSource, destroyed after the clip
 * length; repeat sounds reuse one source per clip on a given object; level music and ambient loops
 * go through AudioController streams.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Platformer
{

    [RequireComponent(typeof(AudioListener))]
    public class AudioPlatformer : MonoBehaviour
    {
        public enum AudioGroups
        {
            PlayerSounds,
            Music,
            Effect,
            Attack,
            Important
        }

        [SerializeField] UnityEngine.Audio.AudioMixer mainMixer;
        [SerializeField] UnityEngine.Audio.AudioMixerGroup playerGroup;
        [SerializeField] UnityEngine.Audio.AudioMixerGroup importantGroup;
        [SerializeField] UnityEngine.Audio.AudioMixerGroup musicGroup;
        [SerializeField] UnityEngine.Audio.AudioMixerGroup effectGroup;
        [SerializeField] UnityEngine.Audio.AudioMixerGroup attackGroup;

        /// <summary>
        /// Set in Awake and cleared in OnDestroy; AudioSourceBGPlatformer reads it in Start, which
        /// Unity runs after Awake.
        /// </summary>
        public static AudioPlatformer Instance { get; private set; }

        /// <summary>
        /// Per-level music factor from SetSoundsOnLevel; it is zero until that call, which keeps
        /// enabled music at -80 dB.
        /// </summary>
        float musicVolumeOnLevel;

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            // After subscribing to pause and settings events, the current sound setting is applied
            // once so the mixer matches it from the start.
            FenveFen.PauseManager.OnPause += ToggleMute;

            GameSettings.OnMusicEnabled += UpdateEnabledMusic;
            GameSettings.OnSoundsEnabled += UpdateEnabledSound;
            UpdateEnabledSound(GameSettings.IsSoundsEnabled());
        }

        private void OnDestroy()
        {
            FenveFen.PauseManager.OnPause -= ToggleMute;
            GameSettings.OnMusicEnabled -= UpdateEnabledMusic;
            GameSettings.OnSoundsEnabled -= UpdateEnabledSound;

            // Leaves the music parameter at 0 dB once this object is gone.
            mainMixer.SetFloat("musicVolume", 0);

            AudioController.Release(false);
            Instance = null;
        }

        public void ToggleMute(bool isMuted)
        {
            // Pause or disabled sounds mute all three exposed parameters. Otherwise effect and
            // player volumes follow the sound setting (0.5 gives -80 + 40 = -40 dB), and music is
            // recomputed through UpdateEnabledMusic.
            if (isMuted || !GameSettings.IsSoundsEnabled())
            {
                mainMixer.SetFloat("effectsVolume", -80);
                mainMixer.SetFloat("playerVolume", -80);
                mainMixer.SetFloat("musicVolume", -80);
            }
            else
            {
                float volume = -80 + (80 * GameSettings.GetSoundsVol());
                mainMixer.SetFloat("effectsVolume", volume);
                mainMixer.SetFloat("playerVolume", volume);
                UpdateEnabledMusic(GameSettings.IsMusicEnabled());
            }
        }

        /// <summary>
        /// Music enabled/disable.
        /// </summary>
        /// <param name="isEnabled"></param>
        public void UpdateEnabledMusic(bool isEnabled)
        {
            // Music combines the level factor and the setting: level 0.5 and setting 0.8 give -80
            // + 80 * 0.4 = -48 dB; level 1 and setting 1 give 0 dB.
            if (isEnabled)
                mainMixer.SetFloat("musicVolume", -80 + (80 * musicVolumeOnLevel * GameSettings.GetMusicVol()));
            else
                mainMixer.SetFloat("musicVolume", -80);
        }

        /// <summary>
        /// Sound enabled/disable.
        /// </summary>
        /// <param name="isEnabled"></param>
        public void UpdateEnabledSound(bool isEnabled)
        {
            // While paused nothing changes here, so the pause mute stays in place.
            if(!PlatformerUI.Instance.isGamePaused)
                ToggleMute(!isEnabled);
        }

        public float PlaySoundShortAtPoint(AudioClip audioClip, AudioGroups group, Vector3 position, float volume = 1)
        {
            // Returns 0 without playing when sounds are disabled or the clip is missing; otherwise
            // returns the clip length in seconds.
            if (GameSettings.IsSoundsEnabled() && audioClip)
            {
                // A temporary object named after the clip carries the source and is destroyed once
                // the clip length has elapsed.
                GameObject soundObject = new GameObject(audioClip.name);
                soundObject.transform.position = position;
                AudioSource audioSource = soundObject.AddComponent<AudioSource>();
                audioSource.clip = audioClip;
                audioSource.maxDistance = 20;
                audioSource.volume = volume;
                audioSource.loop = false;
                audioSource.Play();
                SetMixerGroupForAudioSource(audioSource, group);

                float len = audioClip.length;
                Destroy(soundObject, len);
                return len;
            }
            return 0;
        }

        public float PlaySoundShortAtPoint(AudioClip audioClip, AudioGroups group,GameObject parent, float volume = 1)
        {
            if (GameSettings.IsSoundsEnabled() && audioClip)
            {
                // The source is added to the caller's object, and only the component is destroyed
                // afterwards, so the parent stays.
                AudioSource audioSource = parent.AddComponent<AudioSource>();
                audioSource.clip = audioClip;
                audioSource.maxDistance = 20;
                audioSource.volume = volume;
                audioSource.loop = false;
                audioSource.Play();
                SetMixerGroupForAudioSource(audioSource, group);

                float len = audioClip.length;
                Destroy(audioSource, len);
                return len;
            }
            return 0;
        }

        public float PlaySoundRepeatAtPoint(AudioClip audioClip, AudioGroups group, GameObject parent, bool loop = false, float volume = 1)
        {
            if (GameSettings.IsSoundsEnabled() && audioClip)
            {
                // Reuses the first source on parent already holding this clip. Volume, loop and
                // group are applied only when the source is created, so later calls with other
                // values do not change it. Play restarts it from the beginning, and these sources
                // are never destroyed here.
                var aSource = Array.Find(parent.GetComponents<AudioSource>(), source => source.clip == audioClip);
                if (aSource == null)
                {
                    aSource = parent.AddComponent<AudioSource>();
                    aSource.clip = audioClip;
                    aSource.maxDistance = 20;
                    aSource.volume = volume;
                    aSource.loop = loop;
                    SetMixerGroupForAudioSource(aSource, group);
                }
                aSource.Play();

                return audioClip.length;
            }
            return 0;
        }

        public float PlaySoundShort(AudioClip audioClip, AudioGroups group = AudioGroups.Effect, float volume = 1, float pitch = 1)
        {
            if (GameSettings.IsSoundsEnabled() && audioClip)
            {
                AudioSource audioSource = GetAudioSrc();
                audioSource.clip = audioClip;
                audioSource.volume = volume;
                audioSource.loop = false;
                SetMixerGroupForAudioSource(audioSource, group);
                audioSource.Play();
                // Pitch is applied after Play; the returned length and the destroy delay use
                // clip.length without regard to pitch.
                audioSource.pitch = pitch;

                float len = audioClip.length;
                Destroy(audioSource, len);

                return len;
            }
            return 0;
        }

        public float PlaySoundShortUI(AudioClip audioClip, float volume = 1)
        {
            if (GameSettings.IsSoundsEnabled() && audioClip)
            {
                // Goes through the AudioController VOICE stream; no mixer group is set here.
                return AudioController.PlaySound(audioClip, AudioController.StreamGroup.VOICE, volume, false, 1f);
            }
            return 0;
        }

        public void StopSoundShort(AudioClip audioClip)
        {
            // Only sources on this object are searched, which is where PlaySoundShort and
            // InitAudioSource add theirs; the first matching one is stopped.
            var sources = GetComponents<AudioSource>();
            foreach (var source in sources)
            {
                if (source.clip == audioClip)
                {
                    source.Stop();
                    break;
                }
            }
        }

        //To start use AudioSource, create "Output" in Inspector!
        public AudioSource InitAudioSource(AudioClip audioClip, AudioGroups group, bool loop = false, float volume = 1)
        {
            // The source is added to this object and kept; the caller plays it, and nothing here
            // destroys it.
            AudioSource source = GetAudioSrc();
            source.playOnAwake = false;
            if (audioClip != null)
            {
                source.clip = audioClip;
            }
            source.loop = loop;
            source.volume = volume;
            SetMixerGroupForAudioSource(source, group);

            return source;
        }

        /// <summary>
        /// Звуки уровня.
        /// </summary>
        /// <param name="musicList"></param>
        /// <param name="effectList"></param>
        /// <param name="musicVolumePercent"></param>
        public void SetSoundsOnLevel(AudioClip[] musicList, AudioClip[] effectList, float musicVolumePercent)
        {
            musicVolumeOnLevel = musicVolumePercent;
            UpdateEnabledMusic(GameSettings.IsMusicEnabled());

            // Previous music streams are released before the new tracks start. Every track in
            // musicList starts looping at once, so several clips play layered.
            AudioController.ReleaseSources(AudioController.StreamGroup.MUSIC);
            for (int i = 0; i < musicList.Length; i++)
            {
                AudioController.PlaySound(musicList[i], out AudioSource musicSource, AudioController.StreamGroup.MUSIC, 1f, true, 1f);
                musicSource.outputAudioMixerGroup = musicGroup;
            }

            // Effect loops start on the FX stream without releasing earlier FX sources here.
            for (int i = 0; i < effectList.Length; i++)
            {
                AudioController.PlaySound(effectList[i], out AudioSource effectSource, AudioController.StreamGroup.FX, 1f, true, 1f);
                effectSource.outputAudioMixerGroup = effectGroup;
            }
        }

        /// <summary>
        /// Инициализация источника звука.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="group"></param>
        /// <param name="volume"></param>
        /// <param name="loop"></param>
        public void RegistrAudioSource(AudioSource source, AudioGroups group, float volume = 1, bool loop = false)
        {
            source.loop = loop;
            source.volume = volume;
            SetMixerGroupForAudioSource(source, group);
        }

        public void SetMixerGroupForAudioSource(AudioSource aSource, AudioGroups group)
        {
            // A group value outside the listed cases leaves the source's output unchanged.
            switch (group)
            {
                case AudioGroups.PlayerSounds:
                    aSource.outputAudioMixerGroup = playerGroup;
                    break;
                case AudioGroups.Music:
                    aSource.outputAudioMixerGroup = musicGroup;
                    break;
                case AudioGroups.Effect:
                    aSource.outputAudioMixerGroup = effectGroup;
                    break;
                case AudioGroups.Attack:
                    aSource.outputAudioMixerGroup = attackGroup;
                    break;
                case AudioGroups.Important:
                    aSource.outputAudioMixerGroup = importantGroup;
                    break;
            }
        }

        /// <summary>
        /// Adds a fresh component on every call; there is no pooling.
        /// </summary>
        protected AudioSource GetAudioSrc() => gameObject.AddComponent<AudioSource>();

        /// <summary>
        /// Marked obsolete with error set, so any call fails to compile.
        /// </summary>
        [Obsolete("NotSupported.", true)]
        protected IEnumerator SmoothChangeVolume(float startVolume, float endVolume)
        {
            if (startVolume < endVolume)
            {
                // The step is the whole difference divided by the current frame time, so with a
                // steady frame rate the first iteration covers the whole distance. For -80 to 0 at
                // 0.02 s per frame, step is 4000 and one frame adds 80.
                float step = Mathf.Abs(endVolume - startVolume) / Time.deltaTime;

                while (Mathf.Abs(endVolume - startVolume) > .5f)
                {
                    startVolume += step * Time.deltaTime;
                    mainMixer.SetFloat("otherSounds", startVolume);
                    yield return null;
                }
            }
            else
            {
                float step = Mathf.Abs(startVolume - endVolume) / Time.deltaTime;

                while (Mathf.Abs(startVolume - endVolume) > .5f)
                {
                    startVolume -= step * Time.deltaTime;
                    mainMixer.SetFloat("otherSounds", startVolume);
                    yield return null;
                }
            }
            // Snaps to the exact target once the loop has stopped within 0.5 of it.
            mainMixer.SetFloat("otherSounds", endVolume);
        }
    }
}
