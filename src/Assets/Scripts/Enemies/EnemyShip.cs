/*
 * Base for enemy ships that hold one attack and one wreck component and forward their Unity
 * lifecycle calls through the abstract Perform methods. A subclass must call SetAttackBehaviour
 * and SetWreckBehaviour before any Perform method that uses these fields.
 */
using UnityEngine;

namespace  SpaceFly.Enemies
{
	public abstract class EnemyShip : MonoBehaviour
	{
		/// <summary>
		/// Null until the setters below run.
		/// </summary>
		protected IAttackBehaviour attackBehaviour;
		protected IWreckBehaviour wreckBehavior;

		#region implemented abstract members of MonoBehaviour
		protected abstract void PerformAttackAwake (float fireRate, float movementSpeed);

		protected abstract void PerformAttackStart ();

		protected abstract void PerformAttackOnEnable ();

		protected abstract void PerformAttackOnDisable ();

		protected abstract void PerformAttackFixedUpdate ();

		protected abstract void PerformWreckAwake (float health);

		protected abstract void PerformWreckStart ();

		protected abstract void PerformWreckOnEnable ();

		protected abstract void PerformWreckOnTriggerEnter2D (Collider2D other);
		#endregion
		protected void SetAttackBehaviour (IAttackBehaviour attackBehaviour)
		{
			this.attackBehaviour = attackBehaviour;
		}

		protected void SetWreckBehaviour (IWreckBehaviour wreckBehavior)
		{
			this.wreckBehavior = wreckBehavior;
		}
	}
}
