/*
 * Handles health and contacts for a kamikadze. Each enable restores the health given in
 * WreckAwake, and on STAGE4 or STAGE5 it shows a shield and adds one health point. Hits lower
 * health and hide the shield once it has taken more than one point, and at zero or below the
 * kamikadze is destroyed. A static counter spawns a crystal on every sixth such kill. Destruction
 * counts a kill with the pool manager, plays effects and returns the object to the pool.
 */
using UnityEngine;
using SpaceFly.GameController;

namespace SpaceFly.Enemies.Kamikadze
{
	public class KamikadzeWreckBehaviour : MonoBehaviour, IWreckBehaviour
	{
		public GameObject shield;
		private float _maxHealth = 1;
		private float _baseHealth = 1;
		private KamikadzesPoolManager _kamikadzesPoolManager;
		private float _currentHealth;

		/// <summary>
		/// Static, so kills add up across all kamikadzes; KamikadzesPoolManager.Awake resets it.
		/// </summary>
		internal static int _counterForSpawningCrystals;
    
		public void WreckAwake (float health)
		{
			_maxHealth = health;
			_baseHealth = health;
		}

		public void WreckStart ()
		{						            
			_kamikadzesPoolManager = transform.parent.GetComponent<KamikadzesPoolManager> ();
		}

		public void WreckOnEnable ()
		{
            // Restoring the base first keeps the shield bonus from stacking each time the object
            // is reused.
            _maxHealth = _baseHealth;
            //shield
            if (SpaceFlyController.instance)
            {
                // Example: base health 2 becomes 3 with the shield.
                if (SpaceFlyController.instance.enemiesModificationController.modificationStage == GameController.EnemiesModificationController.EnemiesModification.STAGE4 ||
                    SpaceFlyController.instance.enemiesModificationController.modificationStage == GameController.EnemiesModificationController.EnemiesModification.STAGE5)
                {
                    shield.SetActive(true);
                    _maxHealth += 1;
                }
                else
                    shield.SetActive(false);
            }
            else
                shield.SetActive(false);
           
            _currentHealth = _maxHealth;
		}

		public void WreckOnTriggerEnter2D (Collider2D other)
		{
			// KamikadzeAttackBehaviour's version returns true, so the contact checks below always
			// run for it.
			if (GetComponent<IAttackBehaviour> ().GetIsReadyToAttack ()) {
				if (other.GetComponent<SpaceShipController> () != null) {
					// Touching the player's ship costs it 3 damage; rage rockets and "Saver"
					// objects destroy the kamikadze without damage.
					SpaceShipController.Instance.MakeDamage (3);
					DestroyKamikadze ();
				} else if (other.GetComponent<RageRocketController> () != null || other.CompareTag ("Saver")) {
					DestroyKamikadze ();
				}
			}
		}

		public void TakeDamage (float damage)
		{
			_currentHealth -= damage;
			AudioController.PlaySound (Random.value <= 0.5f ? "vzriv_1" : "vzriv_2", AudioController.StreamGroup.FX, 0.2f);

            //деактивируем щит
            if (SpaceFlyController.instance && _currentHealth < _maxHealth-1)
            {
                // Example with max 3: a hit of 1 leaves 2, which is not below 2, so the shield
                // stays; a second hit leaves 1 and hides it.
                if (SpaceFlyController.instance.enemiesModificationController.modificationStage == GameController.EnemiesModificationController.EnemiesModification.STAGE4 ||
                    SpaceFlyController.instance.enemiesModificationController.modificationStage == GameController.EnemiesModificationController.EnemiesModification.STAGE5)
                {
                    shield.SetActive(false);
                }
            }

            // Health can go below zero, and any value at or under zero destroys.
            if (_currentHealth <= 0) {

				_counterForSpawningCrystals += 1;
				// The counter resets after the sixth kill even when no SpaceFlyController exists
				// to spawn the crystal.
				if (_counterForSpawningCrystals == 6) {
				
					if (SpaceFlyController.instance)
						SpaceFlyController.instance.ActivateCrystal (transform.position);
					_counterForSpawningCrystals = 0;
				}
				DestroyKamikadze ();
			}
		}

		private void DestroyKamikadze ()
		{
			// Goes through the setter so the pool manager's chunk checks run on each kill.
			_kamikadzesPoolManager.SetKilledKamikadzesCount (_kamikadzesPoolManager.GetKilledKamikadzesCount () + 1);
			AudioController.PlaySound (Random.value <= 0.5f ? "vzriv_1" : "vzriv_2", AudioController.StreamGroup.FX, 0.2f);
			_kamikadzesPoolManager.PlayExplosionEffect (transform.position);
            // Any exception from AddKills is swallowed so the kamikadze still returns to the pool.
            try
            {
			    TableOfResults.Instance.AddKills (1);
            }
            catch { }
			// Disabling here also fires OnDisable, which runs the attack behaviour's end-of-flight
			// logic.
			_kamikadzesPoolManager.DeactivateKamikadze (transform);
		}
	}
}
