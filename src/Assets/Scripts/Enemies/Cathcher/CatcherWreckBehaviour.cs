/*
 * Counts a catcher's destruction in lost parts rather than in health: it starts at four parts on
 * each enable, and each hit of 500 or less removes one part. Hits that leave one to three parts
 * stop the lightning sound and tell CatcherAttackBehaviour that two parts are no longer alive;
 * reaching zero, or one hit above 500, deactivates the object and counts a kill.
 */
using UnityEngine;
using Platformer;
using SpaceFly.GameController;

namespace SpaceFly.Enemies.Catcher
{
	public class CatcherWreckBehaviour : MonoBehaviour, IWreckBehaviour
	{
		[SerializeField] private GameObject lighting;
		public LightningBoltScript[] lightnings;

		private Transform _upperPartTransform;
		private Transform _lowerPartTransform;
	
		private float _maxHealth;

		private int _partsAliveCount;

		public float MaxHealth {
			get {
            // Rounds down to an even value when the remainder is not zero: 45 gives 44, 50 stays
            // 50.
            if (_maxHealth % 2 == 0)
            {
            return _maxHealth;
            }
            else
            {
            return _maxHealth - 1;
            }
				}
		}

		public void WreckAwake (float health)
		{
			gameObject.SetActive (false);
			_maxHealth = health;
		}

		public void WreckOnEnable ()
		{
			_partsAliveCount = 4;
			lighting.GetComponent<LightningBoltScript> ().Activate (false);
			AudioController.PlaySound ("zvuk_molnii", AudioController.StreamGroup.FX, 0.5f, true, 1);
		}

		public void TakeDamage (float damage)
		{
			if (damage > 500) {
				Deactivate ();
			} else {
				_partsAliveCount--;
				// With four parts, the first three hits all land here and repeat the stop and flag
				// calls; the fourth hit reaches zero.
				if (_partsAliveCount <= 3 && _partsAliveCount > 0) {
					Debug.Log ("dead");
					AudioController.StopSound ("zvuk_molnii");
					this.GetComponent<CatcherAttackBehaviour> ().SetAreTwoPartsAliveFalse ();
				} else if (_partsAliveCount <= 0) {
					Deactivate ();
				}
			}
		}

		public void DeactivateLightningsExcept (int lightningIndex)
		{
			// Any index outside the array, such as -1, deactivates every bolt.
			for (int i = 0; i < lightnings.Length; i++) {
				if (i != lightningIndex) {
					lightnings [i].Deactivate ();
				}
			}
		
		}
    
		private void Deactivate ()
		{
			// The kill is counted only when a SpaceFlyController instance exists.
			if (SpaceFlyController.instance)
				TableOfResults.Instance.AddKills (1);
			gameObject.SetActive (false);
		}

		public void WreckStart ()
		{

		}

		public void WreckOnTriggerEnter2D (Collider2D other)
		{

		}
	}
}
