/*
 * Pooled object that hides itself on Start and on death, then is shown again through Activate at a
 * spawn point. Activate restores health and places the object through its Rigidbody2D when it has
 * one, otherwise through its Transform. Deactivate puts the object back at the last spawn point
 * before disabling it. The StatsSystem is optional, and every use of it checks for its presence
 * first.
 */
namespace Platformer
{
    using System;
    using Enemy;
    using UnityEngine;

    public class ElementInPull : MonoBehaviour, IElementInPool, INowAliveHandler
    {
        Rigidbody2D rigidbody2D;
        StatsSystem statsSystem;

        Vector2 spawnPosition;

        /// <summary>
        /// The rigidbody is cached in Awake, while the StatsSystem is only read in Start.
        /// </summary>
        void Awake()
        {
            rigidbody2D = GetComponent<Rigidbody2D>();
            
        }

        void Start()
        {
            statsSystem = GetComponent<StatsSystem>();

            if (statsSystem)
            {
                statsSystem.OnDied += this.StatsSystem_OnDied;
            }

            // Every pooled copy starts hidden until the pool activates it.
            this.Deactivate();
        }

        void StatsSystem_OnDied(StatsSystem statsSystem)
        {
            this.Deactivate();
        }

        // …………………………………………………………………………………………

        #region IElementInPool Impl

        public bool IsNowAlive()
        {
            // The pool reads active as alive.
            return gameObject.activeSelf;
        }

        public void Activate(Vector3 spawnPosition, bool isAgression = false)
        {
            gameObject.SetActive(true);

            // The spawn point is kept as a Vector2, so its z is dropped and later reused by
            // Deactivate.
            this.spawnPosition = spawnPosition;

            if (statsSystem)
            {
                statsSystem.RestoreHealth();
            }

            // Unity's Vector3 == is approximate, so a spawn point at or very near the current
            // position skips the move.
            if (spawnPosition == this.transform.position)
            {
                return;
            }

            if (rigidbody2D)
            {
                // Placing through the rigidbody keeps the physics position in step. The transform
                // is the fallback for objects without one.
                rigidbody2D.position = spawnPosition;
            }
            else
            {
                this.transform.position = spawnPosition;
            }
        }

        public void Deactivate()
        {
            // Before any Activate, spawnPosition is its default (0, 0).
            transform.position = spawnPosition;

            gameObject.SetActive(false);
        }

        public GameObject GetInstance()
        {
            return gameObject;
        }

        public string GetDistinctive()
        {
            return gameObject.name;
        }

        /// <summary>
        /// Lets the pool add its own death listener. Objects without a StatsSystem never report
        /// death.
        /// </summary>
        public void CheckInDieEvent(Action<StatsSystem> methodInEvent)
        {
            if (statsSystem)
            {
                statsSystem.OnDied += methodInEvent;
            }
        }

        public void SetSpecificParams(object component)
        {
            
        }

        #endregion
    }
}
