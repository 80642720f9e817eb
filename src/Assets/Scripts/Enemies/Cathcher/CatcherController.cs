/*
 * Drives a chasing enemy that turns itself off on its first Start, and afterwards forwards each
 * enable to its attack and wreck components and each disable to its attack component. Every
 * physics step it swings two pairs of child parts back and forth, spins a little and steps toward
 * the player's ship. The health handed to the wreck component grows with the difficulty stage and
 * is capped at 50.
 */
using UnityEngine;
using System;
using SpaceFly.GameController;
using static SpaceFly.GameController.EnemiesModificationController;

namespace SpaceFly.Enemies.Cathcher
{
	public class CatcherController : EnemyShip
	{
		/// <summary>
		/// Set by the first OnDisable, which the SetActive(false) in Start triggers at once; it
		/// keeps that first shutdown from running attack teardown, and keeps OnEnable idle until
		/// then.
		/// </summary>
		private bool disabledOnce;
		public Transform upperPart, lowerPart, rightPart, leftPart;
		private float upperPartSpeedX = 0.01f;
		private float lowerPartSpeedX = -0.01f;

		/// <summary>
		/// Counts FixedUpdate steps: the first turn comes after 100 steps (100 × 0.01 = 1 unit
		/// out), and later turns after 200, so the parts swing from +1 to -1 around where they
		/// started.
		/// </summary>
		private int counter = 0;
		private int maxCounter = 100;

		private void Start ()
		{
			if (!disabledOnce)
				gameObject.SetActive (false);
			SetAttackBehaviour (GetComponent<IAttackBehaviour> ());
			SetWreckBehaviour (GetComponent<IWreckBehaviour> ());

			PerformAttackAwake (0f, 0.2f);
			// Example: stage value 2 gives 15 × 3 = 45; stage value 3 gives 60, which is capped to
			// 50.
			PerformWreckAwake (GetHealthBasedUponLevel (GetCurrentStage ()) > 50f ? 50f : GetHealthBasedUponLevel (GetCurrentStage ()));
		}

		private float GetHealthBasedUponLevel (EnemiesModification stage)
		{
			return 15 * ((int)stage + 1);
		}

		private EnemiesModification GetCurrentStage ()
		{
			// Falls back to STAGE1 when no SpaceFlyController instance exists.
			return SpaceFlyController.instance ? SpaceFlyController.instance.GetDifficultyLevel () : EnemiesModification.STAGE1;
		}

		private void OnEnable ()
		{
			if (disabledOnce) {
				PerformAttackOnEnable ();
				PerformWreckOnEnable ();
			}
		}

		private void OnDisable ()
		{
			if (!disabledOnce) {
				disabledOnce = true;
				return;
			}
			PerformAttackOnDisable ();
		}

		private void FixedUpdate ()
		{
			PerformAttackFixedUpdate ();

			if (++counter >= maxCounter) {
				upperPartSpeedX *= -1;
				lowerPartSpeedX *= -1;
				counter = 0;
				maxCounter = 200;
			}

			UpdatePartsPosition ();

			UpdateCatcherRotation ();

			UpdateCatcherPosition ();
		}

		private void UpdateCatcherPosition ()
		{
			Transform shipTransform = SpaceShipController.Instance.transform;
			// Steps 2 units per second toward the ship; inside FixedUpdate, Time.deltaTime returns
			// the fixed step.
			transform.position = Vector2.MoveTowards (transform.position, shipTransform.transform.position, 2f * Time.deltaTime);
		}

		private void UpdateCatcherRotation ()
		{
			// A random 0 to 1.5 degrees about Z each step, always the same way, so the body keeps
			// turning in one direction.
			Quaternion q = Quaternion.AngleAxis (UnityEngine.Random.Range (0, 1.5f), Vector3.forward);
			transform.rotation *= q;
		}

		private void UpdatePartsPosition ()
		{
			// The left and right parts take the whole local position of the lower and upper parts,
			// so they follow those two rather than keep their own.
			Vector3 pos = lowerPart.localPosition;
			pos.x += lowerPartSpeedX;
			lowerPart.localPosition = pos;
			leftPart.localPosition = pos;
			pos = upperPart.localPosition;
			pos.x += upperPartSpeedX;
			upperPart.localPosition = pos;
			rightPart.localPosition = pos;
		}

		private void OnTriggerEnter2D (Collider2D other)
		{
			PerformWreckOnTriggerEnter2D (other);
		}

		#region implemented abstract members of EnemyShip
		protected override void PerformAttackAwake (float fireRate, float movementSpeed)
		{
			attackBehaviour.AttackAwake (fireRate, movementSpeed);
		}

		protected override void PerformAttackOnEnable ()
		{
			attackBehaviour.AttackOnEnable ();
		}

		protected override void PerformAttackOnDisable ()
		{
			attackBehaviour.AttackOnDisable ();
		}

		protected override void PerformAttackFixedUpdate ()
		{
			attackBehaviour.AttackFixedUpdate ();
		}

		protected override void PerformWreckAwake (float health)
		{
			wreckBehavior.WreckAwake (health);
		}

		protected override void PerformWreckOnEnable ()
		{
			wreckBehavior.WreckOnEnable ();
		}

		protected override void PerformWreckOnTriggerEnter2D (Collider2D other)
		{
			wreckBehavior.WreckOnTriggerEnter2D (other);
		}

		/// <summary>
		/// Left empty because Start here never calls the Start hooks.
		/// </summary>
		protected override void PerformAttackStart ()
		{
		}

		protected override void PerformWreckStart ()
		{
		}
		#endregion
	}
}
