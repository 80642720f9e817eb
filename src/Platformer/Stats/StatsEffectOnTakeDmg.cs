/*
 * On each OnTakeDamage from the StatsSystem, plays a hit particle and, if a clip is assigned,
 * plays an audio source. That source is created once in Start through AudioPlatformer and removed
 * in OnDestroy.
 */
using UnityEngine;

namespace Platformer.Stats
{
    [RequireComponent(typeof(StatsSystem))]
    public class StatsEffectOnTakeDmg : MonoBehaviour
    {
        [SerializeField] ParticleSystem particleOnTakeDamage;

        [SerializeField] AudioClip audioOnTakeDamage;
        AudioSource takeDamageSource;
        [SerializeField] float volumeAudio = 0.5f;

        void Start()
        {
            var selfStats = GetComponent<StatsSystem>();
            selfStats.OnTakeDamage += StatsSystem_OnTakeDamage;

            if (audioOnTakeDamage)
            {
                // A single source is reused, so a hit that arrives while the sound is still
                // playing restarts it instead of layering a second copy.
                takeDamageSource = AudioPlatformer.Instance.InitAudioSource(audioOnTakeDamage, AudioPlatformer.AudioGroups.Effect, false, volumeAudio);
            }
        }

        void OnDestroy()
        {
            if (takeDamageSource)
            {
                // Destroy is given the AudioSource, so only that component is removed.
                Destroy(takeDamageSource);
            }
        }

        void StatsSystem_OnTakeDamage(StatsSystem.DamageEventHandler damageEventHandler)
        {
            // particleOnTakeDamage is used without a check, so it must be assigned.
            particleOnTakeDamage.Play();

            if (takeDamageSource)
            {
                takeDamageSource.Play();
            }
        }
    }
}
