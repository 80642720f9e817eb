/*
 * Places a 3D ship model in sprite sorting on the Canvas layer, restores its saved map position a
 * frame later, and flies it to new points with DOTween. Each move saves its target through
 * SaveManager, lasts half the 2D distance in seconds, and turns the ship toward its heading as the
 * tween starts.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace SpaceMap
{
	public class Spaceship : MonoBehaviour
	{
		public Vector3 StartPosition;
		public Transform spaceStationTran;
		public GameObject model3dParent;
		
		private Rigidbody2D rigidBody;

		/// <summary>
		/// Sorting is applied at once, but the saved position is read only after the end of the
		/// first frame.
		/// </summary>
		IEnumerator Start() {
			MeshRenderer[] mainRenderers = model3dParent.GetComponentsInChildren<MeshRenderer> ();
			foreach (MeshRenderer rendererPart in mainRenderers) {
				rendererPart.sortingLayerName = "Canvas";
				rendererPart.sortingOrder = 19;
			}

			yield return new WaitForEndOfFrame ();

			Vector3 savedPosition = SaveManager.GetSpaceshipPosition();
			// A zero vector means no saved position, so a ship saved exactly at the origin
			// restarts at StartPosition.
			if (savedPosition == Vector3.zero)
			{
				transform.position = StartPosition;
			}else
			{
				MoveTo(savedPosition, true);
			}
		}

		/// <summary>
		/// Returns without saving if already at the target. DOKill(false) drops running tweens
		/// without completing them, so a pending shrink from an earlier home move never fires. With
		/// isHome the scale snaps to scale and shrinks to 0.005 on arrival; otherwise it tweens to
		/// scale during flight.
		/// </summary>
		public void MoveTo(Vector3 position, bool isHome = false, float scale = 0.125f)
		{
			if (transform.position == position) {
				return;
			}

			if (isHome) {
				transform.DOKill (false);
				transform.localScale = scale*Vector3.one;

				float distance = Vector2.Distance (transform.position, position);
				distance /= 2;
				SaveManager.SetSpaceshipPosition (position);
				transform.DOMove (position, distance).OnStart (() => {
					// The angle is taken from the actual start point, e.g. dx 1 and dy 1 give 45
					// degrees.
					float angle = Mathf.Atan2 (position.y - transform.position.y, position.x - transform.position.x);
					float degrees = Mathf.Rad2Deg * angle;
					transform.DORotate(new Vector3(0f, 0f, degrees), 0.5f);
				}).OnComplete(()=>
				{
					transform.DOScale(0.005f, 1.5f);
				});
			} else {
				transform.DOKill (false);
				float distance = Vector2.Distance (transform.position, position);
				distance /= 2;
				SaveManager.SetSpaceshipPosition (position);

				transform.DOMove (position, distance).OnStart (() => {
					float angle = Mathf.Atan2 (position.y - transform.position.y, position.x - transform.position.x);
					float degrees = Mathf.Rad2Deg * angle;
					transform.DORotate(new Vector3(0f, 0f, degrees), 0.5f);

					transform.DOScale(scale, 1.5f);
				});
			}
		}
	}
}
