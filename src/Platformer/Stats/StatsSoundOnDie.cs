/*
 * Plays a death sound when the StatsSystem on the same object raises OnDied, but skips it when the
 * object has a Renderer that is off screen; with several clips, one is picked at random.
 */
using System;
using UnityEngine;

namespace Platformer.Stats
{
    [RequireComponent(typeof(StatsSystem))]
    public class StatsSoundOnDie : MonoBehaviour
    {
        [SerializeField] private AudioClip[] audiosOnDie;

        [SerializeField] private float volumeAudio = 0.4f;
        [SerializeField] private AudioPlatformer.AudioGroups audioGroup = AudioPlatformer.AudioGroups.Effect;

        private void Awake()
        {
            StatsSystem statsSystem = GetComponent<StatsSystem>();
            statsSystem.OnDied += StatsSystem_OnDied;
        }

        private void StatsSystem_OnDied(StatsSystem statsSystem)
        {
            var objRenderer = GetComponent<Renderer>();
            // Objects without a Renderer always play the sound.
            if (objRenderer != null && !objRenderer.isVisible)
            {
                return;
            }
            PlayDieSound();
        }

        public void PlayDieSound()
        {
            if (audiosOnDie.Length == 0)
            {
                return;
            }

            if (audiosOnDie.Length == 1)
            {
                AudioPlatformer.Instance.PlaySoundShortAtPoint(audiosOnDie[0], audioGroup, gameObject, volumeAudio);
            }
            else
            {
                // Random.Range with ints excludes the upper bound, so every clip index can be
                // chosen and none overflows.
                AudioPlatformer.Instance.PlaySoundShortAtPoint(audiosOnDie[UnityEngine.Random.Range(0, audiosOnDie.Length)], audioGroup, gameObject, volumeAudio);
            }
        }
    }
}
