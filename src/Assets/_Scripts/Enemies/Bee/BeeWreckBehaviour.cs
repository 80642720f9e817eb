/*
 * Tracks a bee's health and how it dies. Each enable resets health to the base value passed to
 * WreckAwake. At modification STAGE4 or STAGE5, the bee also gets a shield and 3 extra health.
 * TakeDamage lowers health, hides the shield once the extra health is gone, and counts kills in a
 * static counter that spawns a crystal on every fourth damage kill. Triggers kill the bee
 * outright. Every death goes through DestroyBee, which plays an explosion, updates the pool's kill
 * count and results table, and returns the bee to the pool.
 */
using UnityEngine;

namespace SpaceFly.Enemies.Bee
{
    public class BeeWreckBehaviour : MonoBehaviour, IWreckBehaviour
    {
        public GameObject shield;

        private BeesPoolManager beesPoolManager;

        private float maxHealth;
        /// <summary>
        /// Health before the shield bonus. WreckOnEnable restores maxHealth from it so the +3 is
        /// not added again on each reuse.
        /// </summary>
        private float baseHealth;
        private float currentHealth;

        /// <summary>
        /// Shared by all bees and reset to 0 in BeesPoolManager.Awake. Only health kills in
        /// TakeDamage advance it.
        /// </summary>
        internal static int counterForSpawningCrystals;
        
        public void WreckAwake(float health)
        {
            maxHealth = health;
            baseHealth = health;
        }

        public void WreckStart()
        {
            beesPoolManager = transform.parent.GetComponent<BeesPoolManager>();
        }

        public void WreckOnEnable()
        {
            maxHealth = baseHealth;
            if (GameController.SpaceFlyController.instance)
            {
                // With base health 2, a shielded bee has maxHealth 5.
                if (GameController.SpaceFlyController.instance.enemiesModificationController.modificationStage == GameController.EnemiesModificationController.EnemiesModification.STAGE4 || GameController.SpaceFlyController.instance.enemiesModificationController.modificationStage == GameController.EnemiesModificationController.EnemiesModification.STAGE5)
                {
                    shield.SetActive(true);
                    maxHealth += 3;
                }
                else
                {
                    shield.SetActive(false);
                }
            }
            else
            {
                shield.SetActive(false);
            }

            currentHealth = maxHealth;
        }

        public void WreckOnTriggerEnter2D(Collider2D other)
        {
            // Contact with a Saver-tagged collider, or a collider whose name starts with
            // RageRocket, kills the bee without taking health.
            if (other.tag == "Saver" || other.name.StartsWith("RageRocket"))
            {
                DestroyBee();
            }
            else if (other.GetComponent<SpaceShipController>())
            {
                // Ramming the player's ship costs the ship 3 damage and destroys the bee.
                SpaceShipController.Instance.MakeDamage(3);
                DestroyBee();
            }
        }

        public void TakeDamage(float damage)
        {
            currentHealth -= damage;

            AudioController.PlaySound(Random.value <= 0.5f ? "vzriv_1" : "vzriv_2", AudioController.StreamGroup.FX, 0.5f);

            if (GameController.SpaceFlyController.instance)
            {
                // The shield goes off once the bonus 3 is used up. For example, max 5 with 1
                // damage per hit reaches 1 after four hits, and 1 < 2 hides it.
                if (currentHealth < maxHealth - 3)
                {
                    if (GameController.SpaceFlyController.instance.enemiesModificationController.modificationStage == GameController.EnemiesModificationController.EnemiesModification.STAGE4 || GameController.SpaceFlyController.instance.enemiesModificationController.modificationStage == GameController.EnemiesModificationController.EnemiesModification.STAGE5)
                    {
                        shield.SetActive(false);
                    }
                }
            }

            if (currentHealth <= 0)
            {
                // The counter goes 1, 2, 3, 4. On 4 a crystal spawns where the bee died, in
                // SpaceFlyController mode only, and the count starts over.
                if (++counterForSpawningCrystals == 4)
                {
                    if (GameController.SpaceFlyController.instance)
                    {
                        GameController.SpaceFlyController.instance.ActivateCrystal(transform.position);
                    }
                    counterForSpawningCrystals = 0;
                }
                DestroyBee();
            }
        }

        private void DestroyBee()
        {
            // Nothing happens until WreckStart has cached the pool, so such a bee is neither
            // counted nor deactivated.
            if (beesPoolManager == null)
            {
                return;
            }

            beesPoolManager.PlayExplosionEffect(transform.position);

            // Counting the kill in the pool can trigger the next-attack signal and the full-chunk
            // reward.
            beesPoolManager.SetKilledBeesCount(beesPoolManager.GetKilledBeesCount() + 1);

            if (GameController.SpaceFlyController.instance)
            {
                try
                {
                    // Any exception from the results table is swallowed so the bee is still
                    // returned to the pool.
                    TableOfResults.Instance.AddKills(1);
                }
                catch
                {

                }
            }

            beesPoolManager.DeactivateBee(transform);
        }
    }
}
