/*
 * Handles health and destruction for a turret. WreckAwake stores the base health; each enable
 * restores it and, when a shield is assigned and the stage is STAGE4 or STAGE5, adds 5 and shows
 * the shield. TakeDamage hides the shield after more than 5 damage and deactivates the turret at
 * zero health or below. Trigger contacts count only while the attack behaviour reports ready.
 * Deactivate spawns an explosion, grants a drop and a kill when SpaceFlyController exists, and
 * disables the object.
 */
using SpaceFly.GameController;
using UnityEngine;
using static SpaceFly.GameController.EnemiesModificationController;

namespace SpaceFly.Enemies.Turret
{
    public class TurretWreckBehaviour : MonoBehaviour, IWreckBehaviour
    {
        [SerializeField]
        private EffectsPoolManager explosionsPM;
        float _maxHealth;
        float _baseHealth;
        float _currentHealth;

        public GameObject shield;

        #region wreckCoreLogic
        public void WreckAwake(float health)
        {
            _maxHealth = health;
            _baseHealth = health;
        }

        public void WreckOnEnable()
        {
            // Resetting to the base first keeps the shield bonus from stacking across repeated
            // enables.
            _maxHealth = _baseHealth;
            if(shield)
            {
                if(SpaceFlyController.instance && (SpaceFlyController.instance.enemiesModificationController.modificationStage == EnemiesModification.STAGE4 || SpaceFlyController.instance.enemiesModificationController.modificationStage == EnemiesModification.STAGE5))
                {
                    shield.SetActive(true);
                    _maxHealth += 5;
                }
                else
                {
                    shield.SetActive(false);
                }
            }

            _currentHealth = _maxHealth;
        }

        /// <summary>
        /// Ready for a turret means enabled and not yet disabled, so contacts are otherwise
        /// ignored.
        /// </summary>
        public void WreckOnTriggerEnter2D(Collider2D other)
        {
            if (GetComponent<IAttackBehaviour>().GetIsReadyToAttack())
            {
                AudioController.PlaySound(Random.value <= .5f ? "vzriv_1" : "vzriv_2", AudioController.StreamGroup.FX, 0.2f);
                if (other.tag == "Saver" || other.name.StartsWith("RageRocket"))
                {
                    Deactivate();
                }
                else if (other.tag == "Station")
                {
                    // Touching the Station costs the player ship 3 damage and removes the turret.
                    SpaceShipController.Instance.MakeDamage(3);
                    Deactivate();
                }
            }
        }

        public void TakeDamage(float damage)
        {
            _currentHealth -= damage;
            AudioController.PlaySound(Random.value <= .5f ? "vzriv_1" : "vzriv_2", AudioController.StreamGroup.FX, 0.2f);

            // Example: base 6 gives a shielded max of 11, and the shield goes once health drops
            // below 6.
            if (shield && SpaceFlyController.instance && _currentHealth < _maxHealth - 5)
            {
                if (SpaceFlyController.instance.enemiesModificationController.modificationStage == EnemiesModification.STAGE4 || SpaceFlyController.instance.enemiesModificationController.modificationStage == EnemiesModification.STAGE5)
                {
                    shield.SetActive(false);
                }
            }

            if (_currentHealth <= 0)
            {
                Deactivate();
            }
        }

        void Deactivate()
        {
            explosionsPM.ActivateEffect(transform.position);
            if (SpaceFlyController.instance)
            {
                SpaceFlyController.instance.ActivateCrystalOrBonus50(transform.position);
                // Exceptions from AddKills are swallowed, so the turret is still disabled below.
                try
                {
                    TableOfResults.Instance.AddKills(1);
                }
                catch { }
            }
            
            gameObject.SetActive(false);
        }
        #endregion
        public void WreckStart()
        {
        }

    }
}
