/*
 * Drives one pooled medium asteroid. It has one hit point that is reset on every enable. Laser,
 * shield, station and rage-rocket contacts all send it back to its EnemyAsteroidsPoolManager with
 * an explosion sound. Only a laser kill gives score and a chance of a bonus.
 */
using UnityEngine;

namespace SpaceShooter
{
    public class AsteroidMediumHandler : MonoBehaviour
    {
        [SerializeField, Header("Effects")] private EffectsPoolManager dustPM;

        /// <summary>
        /// Reset to 1 in OnEnable, so the first laser hit reaches 0 and the dust branch below is
        /// reached only if health starts higher.
        /// </summary>
        private int health;
        private EnemyAsteroidsPoolManager asteroidsMediumPM;
        private BonusesPoolManager bonusesPoolManager;
        private EnemyRocketsPoolManager enemyRocketsPoolManager;

        private void Awake()
        {
            // Requires the asteroid to be parented under an EnemyAsteroidsPoolManager, which also
            // supplies the bonus and enemy-rocket pools.
            asteroidsMediumPM = transform.parent.GetComponent<EnemyAsteroidsPoolManager>();
            bonusesPoolManager = asteroidsMediumPM.bonusesPoolManager;
            enemyRocketsPoolManager = asteroidsMediumPM.enemyRocketsPoolManager;
        }

        private void OnEnable()
        {
            health = 1;
        }

        void Update()
        {
            // Returns the asteroid to the pool each frame while the level's destroy-all flag is
            // set.
            if (GameController.SpaceShooterLevelController.instance.isDestroyAllAsteroidsAndEnemy)
            {
                Deactivate();
            }
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (other.CompareTag("LaserShell"))
            {
                health--;
                if (health > 0)
                {
                    dustPM.ActivateEffect(transform.position);
                    AudioController.PlaySound("crash");
                }
                else if (health == 0)
                {
                    // Bonus spawning after Deactivate still works because deactivation does not
                    // move the transform, so transform.position is still the kill point.
                    Deactivate();
                    RandomlyActivateBonus();
                    GameController.SpaceShooterLevelController.instance.AddGameScore(2);
                }
            }
            else if (other.CompareTag("Saver"))
            {
                // A shield contact damages the shield and removes the asteroid but awards no
                // score.
                other.GetComponent<ShieldController>().GetDamage();
                Deactivate();
            }
            else if (other.CompareTag("Station"))
            {
                // Damage is applied before deactivation using the current health, normally 1.
                StationHandler.instance.MakeDamage(health);
                Deactivate();
            }
            else if (other.name.StartsWith("RageRocket"))
            {
                Deactivate();
            }
        }

        private void Deactivate()
        {
            AudioController.PlaySound(Random.value <= 0.5f ? "vzriv_1" : "vzriv_2");
            asteroidsMediumPM.DeactivateAsteroid(transform);
        }

        /// <summary>
        /// Same split as the other asteroid sizes, using MEDIUM_PROBABILITY p. That gives a crystal
        /// with chance 0.5p, a random bonus with 0.375p and an enemy bonus with 0.125p.
        /// </summary>
        private void RandomlyActivateBonus()
        {
            float bonusChance = Random.value;
            if (bonusChance <= Constants.MEDIUM_PROBABILITY)
            {
                float systemBonusChance = Random.value;
                if (systemBonusChance <= 0.5f)
                {
                    float defaultBonusChance = Random.value;
                    if (defaultBonusChance <= 0.75f)
                    {
                        bonusesPoolManager.ActivateRandomBonus(transform.position);
                    }
                    else
                    {
                        enemyRocketsPoolManager.ActivateRandomEnemyBonus(transform.position);
                    }
                }
                else
                {
                    bonusesPoolManager.SpawnCrystalBonus(transform.position);
                }
            }
        }
    }
}
