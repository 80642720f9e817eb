/*
 * Builds a kamikadze from its attack and wreck components in Awake, with movement speed 0.14 and
 * health 2, then lets them look up the pool manager in Start. It forwards enables and trigger
 * contacts to the wreck component and disables to the attack component. A flyby sound plays on
 * every second enable counted across all kamikadzes, and the 3D model is updated each physics
 * step.
 */
using UnityEngine;

namespace SpaceFly.Enemies.Kamikadze
{
	public class KamikadzeController : EnemyShip
	{
		public ParticleSystem flame;

		private Parent3dModelRotator _parentModel3D;

		/// <summary>
		/// Static, so the toggle is shared by every kamikadze rather than kept per object.
		/// </summary>
		private static bool isEven = false;    

		private void Awake ()
		{
			SetAttackBehaviour (GetComponent<KamikadzeAttackBehaviour>());
			SetWreckBehaviour (GetComponent<KamikadzeWreckBehaviour>());

			PerformAttackAwake (0, 0.14f);
			PerformWreckAwake (2f);
		}

		private void Start ()
		{
			PerformAttackStart ();
			PerformWreckStart ();

			// FixedUpdate uses this; Unity runs Start before the object's first FixedUpdate.
			_parentModel3D = GetComponent<Parent3dModelRotator>();
		}

		private void OnEnable ()
		{
			PerformWreckOnEnable ();
			if (isEven)
				AudioController.PlaySound (Random.value <= 0.5f ? "prilet_korablya_protivnica" : "zvuk_proletaushego_korablya_random", AudioController.StreamGroup.FX, 0.85f);
			isEven = !isEven;
		}

		private void OnDisable ()
		{
			// Runs on every disable, including the return to the pool at the end of a path or on
			// destruction.
			PerformAttackOnDisable ();
		}

		private void FixedUpdate ()
		{
			_parentModel3D.PerformFixedUpdateLogic();
		}

		private void OnTriggerEnter2D (Collider2D other)
		{
			PerformWreckOnTriggerEnter2D (other);
		}

		public void SetFlameColor (Color32 color)
		{
			// Uses the ParticleSystem startColor property to tint the flame.
			flame.startColor = color;
		}

		#region implemented abstract members of EnemyShip

		protected override void PerformAttackAwake (float fireRate, float movementSpeed)
		{
			attackBehaviour.AttackAwake (fireRate, movementSpeed);
		}

		protected override void PerformAttackStart ()
		{
			attackBehaviour.AttackStart ();
		}

		protected override void PerformAttackOnDisable ()
		{
			attackBehaviour.AttackOnDisable ();
		}

		protected override void PerformWreckAwake (float health)
		{
			wreckBehavior.WreckAwake (health);
		}

		protected override void PerformWreckStart ()
		{
			wreckBehavior.WreckStart ();
		}

		protected override void PerformWreckOnEnable ()
		{
			wreckBehavior.WreckOnEnable ();
		}

		protected override void PerformWreckOnTriggerEnter2D (Collider2D other)
		{
			wreckBehavior.WreckOnTriggerEnter2D (other);
		}

		#region unused
		protected override void PerformAttackOnEnable ()
		{
		}

		protected override void PerformAttackFixedUpdate ()
		{
		}
		#endregion
		#endregion
	}
}
