/*
 * Cycles a geyser on and off repeatedly. Each phase ramps the particle start speed toward its
 * target at interpolationSpeed per second, then sets the AreaEffector2D to match the phase. It
 * then holds for a delay, flips shouldBeOn and starts the coroutine again. The sound plays at the
 * start of each on phase, and Start registers the audio source with the effects group.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Platformer.LevelLogic
{
    [RequireComponent(typeof(AreaEffector2D))]
    [RequireComponent(typeof(AudioSource))]
    public class CratorController : MonoBehaviour
    {
        [SerializeField]
        private ParticleSystem geyser;
        [SerializeField]
        private float geyserOnSpeed;
        [SerializeField]
        private float interpolationSpeed;
        [SerializeField]
        private float delaySleep;

        private AreaEffector2D areaAffector2D;
        private AudioSource audioActiveSource;
        /// <summary>
        /// The particle start speed read in Start; each off phase ramps back down to it.
        /// </summary>
        private float geyserOffSpeed;
        /// <summary>
        /// Begins at 0, so the first on phase ramps up from 0 rather than from the off speed.
        /// </summary>
        private float currentGeyserSpeed;
        private bool shouldBeOn;

        void Awake()
        {
            areaAffector2D = GetComponent<AreaEffector2D>();
            audioActiveSource = GetComponent<AudioSource>();
        }

        void Start()
        {
            geyserOffSpeed = geyser.startSpeed;
            // The effector stays off until the first on ramp finishes.
            areaAffector2D.enabled = false;
            shouldBeOn = true;
            AudioPlatformer.Instance.RegistrAudioSource(audioActiveSource, AudioPlatformer.AudioGroups.Effect, 1);
            StartCoroutine(PlayGeyserSwitchMode());
        }

        IEnumerator PlayGeyserSwitchMode()
        {
            if (shouldBeOn)
            {
                audioActiveSource.Play();
                // The ramp is frame-rate independent. For example, an interpolationSpeed of 5
                // takes about 2 s to climb from 0 to an on speed of 10.
                while (currentGeyserSpeed < geyserOnSpeed)
                {
                    geyser.startSpeed = currentGeyserSpeed;
                    currentGeyserSpeed += interpolationSpeed * Time.deltaTime;
                    yield return null;
                }
            }
            else
            {
                while (currentGeyserSpeed > geyserOffSpeed)
                {
                    geyser.startSpeed = currentGeyserSpeed;
                    currentGeyserSpeed -= interpolationSpeed * Time.deltaTime;
                    yield return null;
                }
            }
            areaAffector2D.enabled = shouldBeOn;
            // On phases hold for half of delaySleep and off phases for all of it. For example, a
            // delaySleep of 4 gives 2 s on and 4 s off after each ramp.
            yield return new WaitForSeconds(shouldBeOn ? delaySleep / 2 : delaySleep);
            shouldBeOn = !shouldBeOn;
            // Each cycle starts a fresh coroutine, and the current one then ends.
            StartCoroutine(PlayGeyserSwitchMode());
        }

        void SwitchGeyserMode(bool isOn)
        {
            // Jumps straight to either speed, with no ramp and no change to the effector.
            geyser.startSpeed = isOn ? geyserOnSpeed : geyserOffSpeed;
        }
    }
}
