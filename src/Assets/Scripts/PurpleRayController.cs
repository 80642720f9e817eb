/*
 * Each time the ray enters a "Station"-tagged collider it spawns a purple explosion, and it
 * damages the ship by 2 at most once per second of physics time.
 */
using UnityEngine;
using SpaceFly.GameController;

namespace SpaceFly
{
	public class PurpleRayController : MonoBehaviour
	{
	
		private float time;

		void FixedUpdate ()
		{
			time += Time.fixedDeltaTime;
		}

		void OnTriggerEnter2D (Collider2D other)
		{
			if (other.tag == "Station") {
				PurpleExplosionsPoolManager.Instance.ActivateExplosion (other.transform.position);
				if (time > 1) {
					SpaceShipController.Instance.MakeDamage (2);
					time = 0;
				}
			}
		}
	}
}
