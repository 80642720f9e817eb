/*
 * Moves one pooled asteroid from enable until it returns to the pool. Each enable starts a 6.5
 * second lifetime timer and tweens the body left to x = -16 along one of three random paths. It
 * also gives the stone a spin whose direction alternates between successive enables, and resets
 * its sprite and health. Trigger contacts count only while the sprite is visible: player or enemy
 * projectiles explode the stone and may drop a crystal, while a Saver, a RageRocket or the Station
 * simply remove it. Every ending hands the transform back to the parent pool manager found in
 * Awake.
 */
using SpaceShooter;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using SpaceFly.GameController;

namespace SpaceFly
{
    public class EnemyStoneLController : MonoBehaviour
    {
        [SerializeField]
        private List<Sprite> EnemyStoneLSprites;

        [SerializeField]
        private float endValueY = 5f;

        /// <summary>
        /// Static, so it is shared by every stone: each enable flips it, which makes consecutive
        /// spawns spin in opposite directions.
        /// </summary>
        static bool even;

        SpriteRenderer spriteRenderer;
        Rigidbody2D rigidBody2d;
        EnemyAsteroidsPoolManager enemyAsteroidsPoolManager;
        int health;

        void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            rigidBody2d = GetComponent<Rigidbody2D>();
            // Requires the stone to sit directly under an object holding
            // EnemyAsteroidsPoolManager, because every way the stone ends goes through this
            // reference.
            enemyAsteroidsPoolManager = transform.parent.GetComponent<EnemyAsteroidsPoolManager>();
        }

        void OnEnable()
        {
            StartCoroutine(DeactivateStoneAfterLifetime());
            // Random.value lies in [0, 1], so the three bands below cover every result; for
            // example 0.5 falls in the middle band and sends the stone to (-16, endValueY) over
            // 4.5 seconds.
            float rand = Random.value;
            if (rand >= 0 && rand <= 0.33f)
            {
                rigidBody2d.DOMove(new Vector2(-16f, transform.position.y), 4).SetEase(Ease.Linear);
            }
            else if(rand > 0.33f && rand <= 0.66f)
            {
                rigidBody2d.DOMove(new Vector2(-16f, endValueY), 4.5f).SetEase(Ease.Linear);
            }
            else if (rand > 0.66f && rand <= 1)
            {
                // Mirror of the middle band: with the default endValueY of 5, the stone drifts
                // down to y = -5.
                rigidBody2d.DOMove(new Vector2(-16f, -endValueY), 4.5f).SetEase(Ease.Linear);
            }
            float randVelocity = Random.Range(30f, 35f);
            if (even)
            {
                rigidBody2d.angularVelocity = randVelocity;
            }
            else
            {
                rigidBody2d.angularVelocity = -randVelocity;
            }
            spriteRenderer.sprite = EnemyStoneLSprites[0];
            even = !even;
            health = 1;
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            // Contacts are ignored while no camera renders the sprite, so off-screen stones cannot
            // be destroyed.
            if (GetComponent<SpriteRenderer>().isVisible)
            {
                if (other.tag == "Shell" || other.tag == "EnemyShell" || other.tag == "EnemyArrow" || other.tag == "EnemyBomb")
                {
                    health -= 1;
                    AudioController.PlaySound("explosion", AudioController.StreamGroup.FX);
                    // Passes true for enemy projectiles, which selects the purple explosion; the
                    // player's Shell gets the green one.
                    StartCoroutine(DeactivateStoneAfterShell(other.tag != "Shell"));
                    if (other.tag == "EnemyShell")
                    {
                        // An enemy projectile that hits is returned to its own pool here; a Shell
                        // is not returned by this method.
                        EnemyShellsPoolManager.Instance.DeactivateShell(other.transform);
                    }
                    else if (other.tag == "EnemyArrow")
                    {
                        EnemyArrowsPoolManager.Instance.DeactivateBubble(other.transform);
                    }
                    else if (other.tag == "EnemyBomb")
                    {
                        EnemyBombsPoolManager.Instance.DeactivateBomb(other.transform);
                    }
                }
                else if(other.tag == "Saver" || other.name.StartsWith("RageRocket"))
                {
                    AudioController.PlaySound("explosion", AudioController.StreamGroup.FX);
                    StartCoroutine(DeactivateStoneAfterSpaceship());
                }
                else if (other.tag == "Station")
                {
                    AudioController.PlaySound("explosion", AudioController.StreamGroup.FX);
                    StartCoroutine(DeactivateStoneAfterSpaceship());
                    // Unlike the Saver and RageRocket branch, touching the Station also costs the
                    // player ship 2 damage.
                    SpaceShipController.Instance.MakeDamage(2);
                }
            }
        }

        IEnumerator DeactivateStoneAfterLifetime()
        {
            // This is longer than the 4 to 4.5 second tweens, so a stone that nothing hit is
            // recycled a couple of seconds after it reaches x = -16.
            yield return new WaitForSeconds(6.5f);
            enemyAsteroidsPoolManager.DeactivateAsteroid(transform);
        }

        IEnumerator DeactivateStoneAfterShell(bool isEnemy)
        {
            yield return new WaitForSeconds(0.01f);
            if(isEnemy)
            {
                PurpleExplosionsPoolManager.Instance.ActivateExplosion(transform.position);
                // Plays the particle system on the first child, so the prefab needs one there.
                transform.GetChild(0).GetComponent<ParticleSystem>().Play();
            }
            else
            {
                GreenExplosionsPoolManager.Instance.ActivateExplosion(transform.position);
                transform.GetChild(0).GetComponent<ParticleSystem>().Play();
            }
            enemyAsteroidsPoolManager.DeactivateAsteroid(transform);

            // The integer overload excludes 3, so the values 0, 1 and 2 give a one in three chance
            // of dropping a crystal.
            int randVal = Random.Range(0, 3);
            if (randVal == 0)
            {
                SpaceFlyController.instance.ActivateCrystal(transform.position);
            }
        }

        IEnumerator DeactivateStoneAfterSpaceship()
        {
            yield return new WaitForSeconds(0.01f);
            enemyAsteroidsPoolManager.DeactivateAsteroid(transform);
        }
    }
}
