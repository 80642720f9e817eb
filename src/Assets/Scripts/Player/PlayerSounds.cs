/*
 * Plays the player's sounds through three AudioSources that Awake adds to this GameObject: a
 * looping running source, a looping breathing source, and a voice source where each new clip cuts
 * off the one before. Start registers all three with AudioPlatformer's PlayerSounds group when
 * that singleton exists, so it relies on Awake having created them. Jump and landing sounds skip
 * these sources and go through AudioPlatformer.PlaySoundShort. Each sound family is a clip array
 * that GetRandom picks from, and an empty array plays nothing.
 */
using UnityEngine;

namespace Platformer.Player
{
    public class PlayerSounds : MonoBehaviour
    {
        public enum SoundPriority
        {
            Idle
        }

        [Header("Movement")]
        [SerializeField] private AudioClip[] startJumpSounds = new AudioClip[0];
        [SerializeField] private AudioClip[] fallOnGroundSounds = new AudioClip[0];
        [SerializeField] private AudioClip breathingSound = null;
        [SerializeField] private float runningVolume = 0.6f;
        /// <summary>
        /// Volume passed to AudioPlatformer for jump and landing sounds, not used by the running
        /// source.
        /// </summary>
        [SerializeField] private float movementVolume = 0.7f;

        [Header("Voice")]
        [SerializeField] private AudioClip[] takeDamageSounds = new AudioClip[0];
        [SerializeField] private AudioClip[] dieSounds = new AudioClip[0];
        [SerializeField] private AudioClip[] outOfGroundSounds = new AudioClip[0];
        [SerializeField] private AudioClip[] meleeAttackSounds = new AudioClip[0];
        [SerializeField] private AudioClip[] joyfulSounds = new AudioClip[0];
        [SerializeField] private AudioClip[] angrySounds = new AudioClip[0];
        [SerializeField] private AudioClip[] enemyDieSounds = new AudioClip[0];
        /// <summary>
        /// Shared by the breathing source and the voice source.
        /// </summary>
        [SerializeField] private float voiceVolume = 1f;

        private AudioSource runningSource;
        private AudioSource breathingSource;
        private AudioSource voiceSource;

        private void Awake()
        {
            runningSource = CreateSource(true, runningVolume);
            breathingSource = CreateSource(true, voiceVolume);
            // The breathing clip is set only here, so if breathingSound is null PlayBreathing
            // never plays anything.
            breathingSource.clip = breathingSound;
            voiceSource = CreateSource(false, voiceVolume);
        }

        private void Start()
        {
            if (AudioPlatformer.Instance != null)
            {
                // The last argument is true for the two looping sources and false for the voice
                // source, matching the loop flag each was created with.
                AudioPlatformer.Instance.RegistrAudioSource(runningSource, AudioPlatformer.AudioGroups.PlayerSounds, runningVolume, true);
                AudioPlatformer.Instance.RegistrAudioSource(breathingSource, AudioPlatformer.AudioGroups.PlayerSounds, voiceVolume, true);
                AudioPlatformer.Instance.RegistrAudioSource(voiceSource, AudioPlatformer.AudioGroups.PlayerSounds, voiceVolume, false);
            }
        }

        private AudioSource CreateSource(bool loop, float volume)
        {
            // Each call adds a separate AudioSource, so the three CreateSource calls in Awake give
            // this GameObject three independent sources.
            AudioSource source = gameObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.loop = loop;
            source.volume = volume;
            return source;
        }

        #region Movement

        public void SetRunningSound(AudioClip runningSound)
        {
            // Passing the clip already set returns early, so calling this every frame does not
            // restart the loop.
            if (runningSource.clip == runningSound)
            {
                return;
            }
            // Whether the source was playing is read before Stop, so the new clip resumes only if
            // the running sound was audible. If the new clip is null, PlayRunning does nothing.
            bool wasPlaying = runningSource.isPlaying;
            runningSource.Stop();
            runningSource.clip = runningSound;
            if (wasPlaying)
            {
                PlayRunning();
            }
        }

        public void PlayRunning()
        {
            // The isPlaying check stops repeated calls from restarting the loop from its
            // beginning.
            if (!runningSource.isPlaying && runningSource.clip != null && GameSettings.IsSoundsEnabled())
            {
                runningSource.Play();
            }
        }

        public void StopRunning()
        {
            if (runningSource.isPlaying)
            {
                runningSource.Stop();
            }
        }

        public void PlayStartJump()
        {
            PlayShort(startJumpSounds, movementVolume);
        }

        public void PlayFallOnGround()
        {
            PlayShort(fallOnGroundSounds, movementVolume);
        }

        public void PlayBreathing()
        {
            if (!breathingSource.isPlaying && breathingSource.clip != null && GameSettings.IsSoundsEnabled())
            {
                breathingSource.Play();
            }
        }

        public void StopBreathing()
        {
            breathingSource.Stop();
        }

        #endregion

        #region Voice

        public void PlayTakeDamage()
        {
            PlayVoice(takeDamageSounds);
        }

        public void PlayDieSound()
        {
            // The loops are stopped before the voice clip, so they go quiet even when dieSounds is
            // empty.
            StopRunning();
            StopBreathing();
            PlayVoice(dieSounds);
        }

        public void PlayOutOfGround()
        {
            StopRunning();
            StopBreathing();
            PlayVoice(outOfGroundSounds);
        }

        public void PlayMeleeAttack()
        {
            PlayVoice(meleeAttackSounds);
        }

        public void PlayAngry()
        {
            PlayVoice(angrySounds);
        }

        public void PlayJoyful()
        {
            PlayVoice(joyfulSounds);
        }

        public void EnemyDie()
        {
            PlayVoice(enemyDieSounds);
        }

        public void StopPlayerSound(SoundPriority priority)
        {
            voiceSource.Stop();
        }

        private void PlayVoice(AudioClip[] clips)
        {
            // If the array is empty or sounds are disabled, the method returns before Stop, so a
            // voice line already playing keeps going.
            AudioClip clip = GetRandom(clips);
            if (clip == null || !GameSettings.IsSoundsEnabled())
            {
                return;
            }

            // Stop and then swap the clip, so only one voice line plays at a time.
            voiceSource.Stop();
            voiceSource.clip = clip;
            voiceSource.Play();
        }

        #endregion

        private void PlayShort(AudioClip[] clips, float volume)
        {
            AudioClip clip = GetRandom(clips);
            // These sounds are dropped when no AudioPlatformer instance exists, and GameSettings
            // is not checked here.
            if (clip != null && AudioPlatformer.Instance != null)
            {
                AudioPlatformer.Instance.PlaySoundShort(clip, AudioPlatformer.AudioGroups.PlayerSounds, volume);
            }
        }

        private static AudioClip GetRandom(AudioClip[] clips)
        {
            if (clips == null || clips.Length == 0)
            {
                return null;
            }
            // The integer Random.Range excludes its upper bound, so an array of 3 clips gives
            // index 0, 1 or 2.
            return clips[Random.Range(0, clips.Length)];
        }
    }
}
