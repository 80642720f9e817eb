/*
 * Handles the bomber's health, shield and death. WreckAwake stores max health. WreckOnEnable then
 * resets health and the 7-hit shield counter, shows the shield only in STAGE4 and STAGE5, and
 * opens a health bar. Collisions count only after the attack behaviour reports ready. On death it
 * heals the player ship, zeroes the bar, signals the next attack once, shakes the camera, and
 * spawns an explosion and a drop.
 */
using SpaceFly.GameController;

using UnityEngine;
using System;

using DG.Tweening;

namespace SpaceFly.Enemies.Bomber
{
    public class BomberWreckBehaviour : MonoBehaviour, IWreckBehaviour
    {
        public GameObject shield;

        [HideInInspector]
        public bool destroyAfterDeath;
        [SerializeField] private EffectsPoolManager explosionsBigPM;
        public BomberPartsPool bomberPartsPool;

        private float timeReadyToFight;
        private float maxHealth;
        private float currentHealth;
        /// <summary>
        /// Ensures the next-attack signal is sent at most once per spawn.
        /// </summary>
        private bool isNextAttackSignalSent;

        /// <summary>
        /// Callback returned by the UI that updates the health bar with a new value.
        /// </summary>
        private Action<int> progressBarOnHit;
        
        /// <summary>
        /// Hits left before the shield drops; reset to 7 on each enable.
        /// </summary>
        private int _shieldDamage;

        public void WreckAwake(float health)
        {
            maxHealth = health;
        }

        public void WreckOnEnable()
        {
            if (shield)
            {
                var controller = SpaceFlyController.instance;
                if (controller &&
                    (controller.enemiesModificationController.modificationStage ==
                     EnemiesModificationController.EnemiesModification.STAGE4 ||
                     controller.enemiesModificationController.modificationStage ==
                     EnemiesModificationController.EnemiesModification.STAGE5))
                {
                    shield.SetActive(true);
                }
                else
                {
                    shield.SetActive(false);
                }
            }
            currentHealth = maxHealth;
            _shieldDamage = 7;
            // The bar is sized to max health and needs UIController.Instance.
            progressBarOnHit = UIController.Instance.ShowHealthProgressBar((int)maxHealth);
            isNextAttackSignalSent = false;
        }

        public void WreckOnTriggerEnter2D(Collider2D other)
        {
            // Hits during the entry flight and the 1 s delay after it are ignored.
            if (GetComponent<IAttackBehaviour>().GetIsReadyToAttack())
            {
                // Saver contact and rage rockets both deal 8 damage.
                if (other.tag == "Saver" || other.GetComponent<RageRocketController>())
                {
                    TakeDamage(8f);
                }
                else if (other.tag == "Station")
                {
                    // Ramming a Station destroys the bomber and costs the player ship 5.
                    Deactivate();
                    SpaceShipController.Instance.MakeDamage(5);
                }
            }
        }

        public void TakeDamage(float damage)
        {
            AudioController.PlaySound(UnityEngine.Random.value <= 0.5f? "vzriv_1":"vzriv_2", AudioController.StreamGroup.FX, 0.2f);
            
            if (shield && SpaceFlyController.instance)
            {
                // On the seventh hit the counter reaches 0 and the shield turns off before the
                // check below. So hits 1 to 6 are absorbed and hit 7 already deals damage.
                if (--_shieldDamage <= 0)
                {
                    if (SpaceFlyController.instance.enemiesModificationController.modificationStage == EnemiesModificationController.EnemiesModification.STAGE4 || SpaceFlyController.instance.enemiesModificationController.modificationStage == EnemiesModificationController.EnemiesModification.STAGE5)
                    {
                        shield.SetActive(false);
                    }
                }
            }
            if (shield && shield.activeSelf)
            {
                return;
            }

            // For example, 90 health takes 12 hits of 8 damage, since 11 hits only reach 88.
            currentHealth -= damage;

            progressBarOnHit?.Invoke((int)currentHealth);

            if (currentHealth <= 0)
            {
                Deactivate();
                SpaceShipController.Instance.PlayJoySound();
            }
        }

        private void Deactivate()
        {
            SpaceShipController.Instance.AddHealth();
            // An overkill such as -6 still sends 0 to the bar.
            if (currentHealth != 0)
                progressBarOnHit?.Invoke(0);
            if (!isNextAttackSignalSent)
            {
                if (SpaceFlyController.instance)
                {
                    SpaceFlyController.instance.nextAttack = true;
                    SpaceFlyController.instance.bomberActivated = false;
                }
                else if (SpaceFlyComicsController.instance)
                {
                    // The comics controller is signalled only when there is no SpaceFlyController.
                    SpaceFlyComicsController.instance.nextAttack = true;
                }
                
                isNextAttackSignalSent = true;
            }

            float shakeTime = 0.65f;
            // Shakes the main camera for 0.65 s with strength 0.6, vibrato 5 and randomness 90.
            Camera.main.DOShakePosition(shakeTime, 0.6f, 5, 90f);

            if (explosionsBigPM)
            {
                explosionsBigPM.ActivateEffect(transform.position + Vector3.left);
            }

            if (SpaceFlyController.instance)
            {
                SpaceFlyController.instance.ActivateCrystalOrBonus50(transform.position);
                // Exceptions from kill counting are swallowed so the remaining death steps still
                // run.
                try
                {
                    TableOfResults.Instance.AddKills(1);
                }
                catch (Exception e)
                { }
            }

            // Runs last, after all bookkeeping and effects have used the bomber's position.
            GetComponent<ExplodeSheep>().Explode(gameObject);
        }

        public void WreckStart()
        {
        }
    }
}
