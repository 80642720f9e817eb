/*
 * Drives one pooled large asteroid from activation until it is returned to its
 * EnemyAsteroidsPoolManager. On enable it resets its single hit point and tweens its rigidbody
 * toward the world origin. Laser hits, shield, station and rage-rocket contacts each end in a
 * short flash of the first child. After that the asteroid goes back to the pool, and a laser kill
 * may also drop a bonus. Pending timed calls and the tween are cleared on disable so a reused
 * asteroid starts fresh.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace SpaceShooter
{
    public class AsteroidLargeHandler : MonoBehaviour
    {
        [SerializeField, Header("Effects")] private EffectsPoolManager dustPM;

        /// <summary>
        /// Starts at 1 on every enable, so a single laser hit takes it to 0 and destroys the
        /// asteroid.
        /// </summary>
        private int health;
        private EnemyAsteroidsPoolManager asteroidsLargePM;
        private BonusesPoolManager bonusesPoolManager;
        private EnemyRocketsPoolManager enemyRocketsPoolManager;
        Rigidbody2D rigidBody2D;
        /// <summary>
        /// Limits the bonus roll to one per activation, since a second laser hit during the 0.1 s
        /// destroy delay would otherwise roll again; it is reset in OnEnable.
        /// </summary>
        private bool isBonusCatchedOnce;


        private void Awake()
        {
            rigidBody2D = GetComponent<Rigidbody2D>();
            // Both handler references come from the pool manager this asteroid is parented under,
            // so the asteroid must be a child of an EnemyAsteroidsPoolManager.
            asteroidsLargePM = transform.parent.GetComponent<EnemyAsteroidsPoolManager>();
            bonusesPoolManager = asteroidsLargePM.bonusesPoolManager;
            enemyRocketsPoolManager = asteroidsLargePM.enemyRocketsPoolManager;
        }

        private void OnEnable()
        {
            health = 1;
            // Moves the body to Vector2.zero over ASTEROID_LARGE_FLYTIME, starting from wherever
            // the pool just placed it.
            rigidBody2D.DOMove(Vector2.zero, Constants.ASTEROID_LARGE_FLYTIME);
            isBonusCatchedOnce = false;
        }

        private void OnDisable()
        {
            // Cancels delayed hide/return calls so none fires after the asteroid is back in the
            // pool or reused; DOKill(false) stops the tween without jumping it to its end.
            if (IsInvoking("DeactivateAsteroidLLaserEffect"))
            {
                CancelInvoke("DeactivateAsteroidLLaserEffect");
            }
            if (IsInvoking("DeactivateAsteroidLDestroyEffect"))
            {
                CancelInvoke("DeactivateAsteroidLDestroyEffect");
            }
            rigidBody2D.DOKill(false);
        }

        void Update()
        {
            // While the level flag stays set, this returns the asteroid to the pool on every
            // active frame.
            if (GameController.SpaceShooterLevelController.instance.isDestroyAllAsteroidsAndEnemy)
            {
                DeactivateAsteroidLDestroyEffect();
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.CompareTag("LaserShell"))
            {
                health--;

                if (health > 0)
                {
                    dustPM.ActivateEffect(transform.position);
                    ActivateAsteroidLLaserEffect();
                }
                else if (health == 0)
                {
                    ActivateAsteroidLDestroyEffect();
                    RandomlyActivateBonus();
                }
            }

            if (other.CompareTag("Saver"))
            {
                other.GetComponent<ShieldController>().GetDamage();
                ActivateAsteroidLDestroyEffect();
            }
            else if (other.CompareTag("Station"))
            {
                DeactivateAsteroidLDestroyEffect();
                // Station damage equals the remaining health, normally 1.
                StationHandler.instance.MakeDamage(health);
            }
            else if (other.name.StartsWith("RageRocket"))
            {
                DeactivateAsteroidLDestroyEffect();
            }
        }

        private void ActivateAsteroidLLaserEffect()
        {
            AudioController.PlaySound("crash");
            transform.GetChild(0).gameObject.SetActive(true);
            Invoke("DeactivateAsteroidLLaserEffect", 0.2f);
        }

        private void DeactivateAsteroidLLaserEffect()
        {
            transform.GetChild(0).gameObject.SetActive(false);
        }

        /// <summary>
        /// Awards 3 points right away, shows the first child, and returns the asteroid to the pool
        /// 0.1 s later.
        /// </summary>
        private void ActivateAsteroidLDestroyEffect()
        {
            GameController.SpaceShooterLevelController.instance.AddGameScore(3);
            transform.GetChild(0).gameObject.SetActive(true);
            Invoke("DeactivateAsteroidLDestroyEffect", 0.1f);
        }

        private void DeactivateAsteroidLDestroyEffect()
        {
            AudioController.PlaySound(Random.value <= 0.5f ? "vzriv_1" : "vzriv_2");
            transform.GetChild(0).gameObject.SetActive(false);
            asteroidsLargePM.DeactivateAsteroid(transform);
        }

        /// <summary>
        /// With p = HIGH_PROBABILITY, a kill drops a crystal with chance 0.5p. It drops a random
        /// bonus with chance 0.5p × 0.75 = 0.375p and an enemy bonus with chance 0.125p.
        /// </summary>
        private void RandomlyActivateBonus()
        {
            if (!isBonusCatchedOnce)
            {
                isBonusCatchedOnce = true;
                float bonusChance = Random.value;
                if (bonusChance <= Constants.HIGH_PROBABILITY)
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
}
