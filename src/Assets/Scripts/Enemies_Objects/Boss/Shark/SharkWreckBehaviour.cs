/*
 * Handles health and destruction for the shark boss. WreckAwake stores the base health; each
 * enable restores it and, when a shield is assigned and the stage is STAGE4 or STAGE5, shows the
 * shield and adds 10. TakeDamage drops the shield once more than 10 health has been lost. Trigger
 * contacts count only after the attack behaviour reports ready. Deactivate runs its effects at
 * most once per activation: camera shake, the next-attack signal, a big explosion, a drop and a
 * kill, then destruction or disabling.
 */
using SpaceFly.GameController;
using DG.Tweening;
using UnityEngine;
using static SpaceFly.GameController.EnemiesModificationController;

namespace SpaceFly.Enemies.Shark
{
    public class SharkWreckBehaviour : MonoBehaviour, IWreckBehaviour
    {
        [HideInInspector]
        public bool destroyAfterDeath;
        [SerializeField]
        private EffectsPoolManager explosionsBigPM;

        float maxHealth;
        float baseHealth;
        float currentHealth;

        bool isNextAttackSignalSent;
        bool isDeactivated;

        public GameObject shield;

        #region WreckCoreLogic
        public void WreckAwake(float health)
        {
            maxHealth = health;
            baseHealth = health;
        }

        public void WreckOnEnable()
        {
            maxHealth = baseHealth;
            if (shield)
            {
                if (SpaceFlyController.instance && (SpaceFlyController.instance.enemiesModificationController.modificationStage == EnemiesModification.STAGE4 || SpaceFlyController.instance.enemiesModificationController.modificationStage == EnemiesModification.STAGE5))
                {
                    shield.SetActive(true);
                    maxHealth += 10;
                }
                else
                {
                    shield.SetActive(false);
                }
            }

            currentHealth = maxHealth;
            isNextAttackSignalSent = false;
            isDeactivated = false;
        }

        public void WreckOnTriggerEnter2D(Collider2D other)
        {
            // Contacts during the entry tween are ignored; after that, the sound plays for any
            // contact before the other collider is checked.
            if (GetComponent<IAttackBehaviour>().GetIsReadyToAttack())
            {
                AudioController.PlaySound(Random.value <= .5f ? "vzriv_1" : "vzriv_2", AudioController.StreamGroup.FX, 0.3f);
                if (other.tag == "Saver" || other.name.StartsWith("RageRocket"))
                {
                    Deactivate();
                }
                else if (other.GetComponent<SpaceShipController>() != null)
                {
                    SpaceShipController.Instance.MakeDamage(3);
                    Deactivate();
                }
            }
        }

        public void TakeDamage(float damage)
        {
            currentHealth -= damage;

            AudioController.PlaySound(Random.value <= .5f ? "vzriv_1" : "vzriv_2", AudioController.StreamGroup.FX, 0.3f);

            // Example: base 20 gives a shielded max of 30, and once current health falls below 20,
            // that is after more than 10 damage, the shield is hidden.
            if(shield && SpaceFlyController.instance && currentHealth < maxHealth-10)
            {
                if (SpaceFlyController.instance.enemiesModificationController.modificationStage == EnemiesModification.STAGE4 || SpaceFlyController.instance.enemiesModificationController.modificationStage == EnemiesModification.STAGE5)
                {
                    shield.SetActive(false);
                }
            }

            if (currentHealth <= 0)
            {
                Deactivate();
            }
        }

        void Deactivate()
        {
            // Keeps several hits in one frame from each paying out rewards; WreckOnEnable resets
            // the flag.
            if (!isDeactivated)
            {
                isDeactivated = true;
                float shakeTime = 0.65f;
                Camera.main.DOShakePosition(shakeTime, 0.6f, 5, 90f);

                if (!isNextAttackSignalSent)
                {
                    isNextAttackSignalSent = true;
                    // Signals whichever controller exists, preferring SpaceFlyController over
                    // SpaceFlyComicsController.
                    if(SpaceFlyController.instance)
                    SpaceFlyController.instance.nextAttack = true;
                    else if (SpaceFlyComicsController.instance)
                        SpaceFlyComicsController.instance.nextAttack = true;
                }
                explosionsBigPM.ActivateEffect(transform.position);
                if (SpaceFlyController.instance)
                {
                    SpaceFlyController.instance.ActivateCrystalOrBonus50(transform.position);
                    // Any exception from AddKills is swallowed, so the removal below still
                    // happens.
                    try
                    {
                        TableOfResults.Instance.AddKills(1);
                    }
                    catch { }
                }
                if (destroyAfterDeath)
                    Destroy(gameObject);
                else
                    gameObject.SetActive(false);
            }
            
        }
        #endregion
        public void WreckStart()
        {
        }

    }
}
