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

            foreach (Transform t in transform)
            {
                inactiveAsteroids.Add(t);
            }
        }

        public void ActivateRandomAsteroid(Vector2 position)
        {
            if (inactiveAsteroids.Count == 0)
            {
                GameObject b = Instantiate(activeAsteroids[0].gameObject, Vector2.zero, Quaternion.identity, transform);
                b.SetActive(false);
                b.transform.SetParent(this.transform);
                inactiveAsteroids.Add(b.transform);
            }
            if (inactiveAsteroids.Count > 0)
            {
                Transform bullet = inactiveAsteroids[0];
                activeAsteroids.Add(bullet);
                inactiveAsteroids.Remove(bullet);
                bullet.position = position;
                bullet.gameObject.SetActive(true);
            }
        }

        public void DeactivateAsteroid(Transform asteroid)
        {
            explosionsPM.ActivateEffect(asteroid.position);
            activeAsteroids.Remove(asteroid);
            inactiveAsteroids.Add(asteroid);
            asteroid.gameObject.SetActive(false);
        }
    }
}
