/*
 * Makes the background camera follow the ship's height at up to 2 units per second, but only once
 * they differ by more than 0.2.
 */
using DG.Tweening;

using UnityEngine;

namespace SpaceFly
{
    [RequireComponent(typeof(Camera))]
    public class BgPerspectiveController : MonoBehaviour
    {
	    private Transform target;

		[SerializeField] 
		private ConstraintCoord limitsY;

		void Start ()
        {
			Camera bgCamera = GetComponent<Camera>();
	        target = SpaceShipController.Instance.transform;
	        // Shrinking limitsY by the half-height keeps the view's edges inside the limits. For
	        // example, limits -10..10 with size 5 become -5..5.
	        limitsY.min += bgCamera.orthographicSize;
	        limitsY.max -= bgCamera.orthographicSize;
		}

		void LateUpdate ()
		{
			if (Mathf.Abs(target.position.y - transform.position.y) > 0.2f)
			{
				transform.position = Vector3.MoveTowards(transform.position, new Vector3(transform.position.x, limitsY.Clamp(target.position.y), transform.position.z), 2f * Time.deltaTime);
			}
		}
	}
}
