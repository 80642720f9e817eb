/*
 * Drives one pooled small asteroid. It has one hit point that is reset on every enable. A laser
 * kill scores 1 and may drop a bonus. A shield contact damages the shield and scores 1. Station or
 * rage-rocket contacts just return it to its EnemyAsteroidsPoolManager.
 */
using UnityEngine;

namespace SpaceShooter
{
    public class AsteroidSmallHandler : MonoBehaviour
    {
        private int health;
        private EnemyAsteroidsPoolManager asteoidsSmallPM;
        private BonusesPoolManager bonusesPoolManager;
        private EnemyRocketsPoolManager enemyRocketsPoolManager;

        private void Awake()
        {
            // The asteroid must be a child of an EnemyAsteroidsPoolManager, which also supplies
            // the bonus and rocket pools.
            asteoidsSmallPM = transform.parent.GetComponent<EnemyAsteroidsPoolManager>();
            bonusesPoolManager = asteoidsSmallPM.bonusesPoolManager;
            enemyRocketsPoolManager = asteoidsSmallPM.enemyRocketsPoolManager;
        }

        private void OnEnable()
        {
            health = 1;
        }

        void Update()
        {
            // Sends the asteroid back to the pool every frame while the level's destroy-all flag
            // stays set.
            if (GameController.SpaceShooterLevelController.instance.isDestroyAllAsteroidsAndEnemy)
            {
                Deactivate();
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.CompareTag("LaserShell"))
            {
                health--;

                // Health starts at 1, so the first laser hit destroys it; there is no dust or
                // damage-only branch at this size.
                if (health == 0)
                {
                    Deactivate();
                    RandomlyActivateBonus();
                    GameController.SpaceShooterLevelController.instance.AddGameScore(1);
                }
            }
            else if (other.CompareTag("Saver"))
            {
                other.GetComponent<ShieldController>().GetDamage();
                // Unlike the medium asteroid, a shield contact here also adds score.
                ActivateAsteroidSDestroyEffect();
            }
            else if (other.CompareTag("Station"))
            {
                Deactivate();
                // MakeDamage runs after deactivation and uses the current health, normally 1.
                StationHandler.instance.MakeDamage(health);
            }
            else if (other.name.StartsWith("RageRocket"))
            {
                Deactivate();
            }
        }

        private void ActivateAsteroidSDestroyEffect()
        {
            GameController.SpaceShooterLevelController.instance.AddGameScore(1);
            Deactivate();
        }

        private void Deactivate()
        {
            AudioController.PlaySound(Random.value <= 0.5f ? "vzriv_1" : "vzriv_2");
            asteoidsSmallPM.DeactivateAsteroid(transform);
        }

        /// <summary>
        /// Same bonus split as the other sizes with p = LOW_PROBABILITY: a crystal with chance
        /// 0.5p, a random bonus with 0.375p and an enemy bonus with 0.125p.
        /// </summary>
        private void RandomlyActivateBonus()
        {
            float bonusChance = Random.value;
            if (bonusChance <= Constants.LOW_PROBABILITY)
            {
                float systemBonusChance = Random.value;
                if (systemBonusChance <= 0.5f)
                {
                    float defaultBonusChance = Random.value;
                    if (defaultBonusChance <= 0.75)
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
