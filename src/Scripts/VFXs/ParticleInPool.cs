/*
 * Pool element for a particle effect. Activate moves it, plays the system and marks it alive;
 * after the system's duration, the alive flag is cleared so ParticlePoolManager can reuse it. The
 * remaining interface members are empty.
 */
using System;
using UnityEngine;

namespace Platformer
{
    public class ParticleInPool : MonoBehaviour, IElementInPool, INowAliveHandler
    {
        private ParticleSystem particle;
        private bool isActive = false;

        private void Awake()
        {
            particle = GetComponent<ParticleSystem>();
        }

        public void Activate(Vector3 spawnPosition, bool isAgression = false)
        {
            this.transform.position = spawnPosition;
            particle.Play();
            isActive = true;
            // The delayed call clears only the alive flag; it does not stop the particle system.
            Invoke("DelayDeactivate", particle.duration);
        }

        public void Deactivate()
        {
            particle.Stop();
            isActive = false;
        }

        public string GetDistinctive()
        {
            return gameObject.name;
        }

        public GameObject GetInstance()
        {
            return this.gameObject;
        }

        public bool IsNowAlive()
        {
            return isActive;
        }

        private void DelayDeactivate()
        {
            isActive = false;
        }

        public void CheckInDieEvent(Action<StatsSystem> methodInEvent)
        {
        }

        /// <summary>
        /// Specific parameters are ignored by this element.
        /// </summary>
        public void SetSpecificParams(float limit1, float limit2, float limit3)
        {
        }

        public void SetSpecificParams(Transform target)
        {
        }

        public void SetSpecificParams(object component)
        {
        }
    }
}
