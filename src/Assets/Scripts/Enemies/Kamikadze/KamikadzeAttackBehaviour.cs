/*
 * Flies a pooled kamikadze along a point path with a DOTween Catmull-Rom tween and returns it to
 * the pool when the path ends. When the object marked last in its chunk is disabled, it spawns a
 * bonus and raises the next-attack signal through the pool manager's shared flag. AttackStart
 * reads that manager from the parent, so the object must sit under a KamikadzesPoolManager.
 */
using UnityEngine;
using DG.Tweening;
using SpaceFly.GameController;

namespace SpaceFly.Enemies.Kamikadze
{
	public class KamikadzeAttackBehaviour : MonoBehaviour, IAttackBehaviour
	{
		public bool isLastInChunk = false;

		private KamikadzesPoolManager _kamikadzesPoolManager;

		private Vector3[] _path;
		private float _flyTime;
		private float _movementSpeed;

		public void AttackAwake (float fireRate, float movementSpeed)
		{
			_movementSpeed = movementSpeed;
			// The whole path takes 1 / speed seconds whatever its length: a speed of 0.14 gives
			// about 7.1 seconds.
			_flyTime = 1 / _movementSpeed;
		}

		public void AttackStart ()
		{
			_kamikadzesPoolManager = transform.parent.GetComponent<KamikadzesPoolManager> ();
		}

		public void AttackOnDisable ()
		{
			// Kills the tween without completing it, so its OnComplete does not run on a disable
			// that happens mid-flight.
			transform.DOKill (false);

			if (isLastInChunk) {
				if (SpaceFlyController.instance) {
					SpaceFlyController.instance.ActivateBonus (transform.position);
					// The same flag is set by the pool manager's kill count, so only one of the
					// two sends the signal per chunk.
					if (!_kamikadzesPoolManager.isNextAttackSignalSent) {
						_kamikadzesPoolManager.isNextAttackSignalSent = true;
						SpaceFlyController.instance.nextAttack = true;
					}
				} else if (SpaceFlyComicsController.instance) {
					if (!_kamikadzesPoolManager.isNextAttackSignalSent) {
						_kamikadzesPoolManager.isNextAttackSignalSent = true;
						SpaceFlyComicsController.instance.nextAttack = true;
					}
				}
				if (SpaceShipController.Instance)
					SpaceShipController.Instance.PlayJoySound ();
			}
		}


		public void ActivateAttack (Vector3[] path)
		{
			_path = path;
			transform.DOKill (false);
			// Placed at the first path point before it shows, so it never appears where it last
			// stopped.
			transform.position = new Vector2 (_path [0].x, _path [0].y);
			gameObject.SetActive (true);
			StartArcMoving ();
		}

		public bool GetIsReadyToAttack ()
		{
			return true;
		}

		void StartArcMoving ()
		{
			// SetLookAt(0.01f) turns the object toward a point just ahead on the path; when the
			// path ends, the object goes back to the pool.
			transform.DOPath (_path, _flyTime, PathType.CatmullRom, PathMode.Sidescroller2D)
				.SetLookAt (0.01f)
				.SetEase (Ease.Linear)
				.OnComplete (() => _kamikadzesPoolManager.DeactivateKamikadze (transform));
		}

		#region unused
		public void AttackOnEnable ()
		{
		}

		public void AttackFixedUpdate ()
		{
		}
		#endregion
	}
}
