/*
 * Keeps a fixed set of asteroid objects, starting with its own children, and moves each one
 * between an active list and an inactive list. Asteroid handlers under this object read the bonus
 * and enemy-rocket pool references from it in their Awake. They call DeactivateAsteroid to return
 * themselves to the pool, which also spawns an explosion effect.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceShooter
{
    public class EnemyAsteroidsPoolManager : MonoBehaviour
    {
        public BonusesPoolManager bonusesPoolManager;
        public EnemyRocketsPoolManager enemyRocketsPoolManager;

        [SerializeField] private EffectsPoolManager explosionsPM;


        public GameObject crystalPrefab;

        private List<Transform> activeAsteroids;
        private List<Transform> inactiveAsteroids;

        void Awake()
        {
            activeAsteroids = new List<Transform>();
            inactiveAsteroids = new List<Transform>();

            // Every child present at Awake starts in the inactive list; their active state is not
            // changed here.
            foreach (Transform t in transform)
            {
                inactiveAsteroids.Add(t);
            }
        }

        public void ActivateRandomAsteroid(Vector2 position)
        {
            // When no asteroid is free, the pool grows by cloning the first active one, so at
            // least one asteroid must exist.
            if (inactiveAsteroids.Count == 0)
            {
                GameObject newAsteroid = Instantiate(activeAsteroids[0].gameObject, Vector2.zero, Quaternion.identity, transform);
                newAsteroid.SetActive(false);
                newAsteroid.transform.SetParent(this.transform);
                inactiveAsteroids.Add(newAsteroid.transform);
            }
            if (inactiveAsteroids.Count > 0)
            {
                Transform asteroid = inactiveAsteroids[0];
                activeAsteroids.Add(asteroid);
                inactiveAsteroids.Remove(asteroid);
                asteroid.position = position;
                // Enabling the object runs the handler's OnEnable, which resets its health.
                asteroid.gameObject.SetActive(true);
            }
        }

        public void DeactivateAsteroid(Transform asteroid)
        {
            // The explosion is placed at the asteroid's current position before it is hidden.
            explosionsPM.ActivateEffect(asteroid.position);
            activeAsteroids.Remove(asteroid);
            inactiveAsteroids.Add(asteroid);
            asteroid.gameObject.SetActive(false);
        }
    }
}
