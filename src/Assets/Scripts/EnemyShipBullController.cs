using UnityEngine;
using System.Collections;
using DG.Tweening;
using SpaceFly.GameController;

namespace SpaceFly
{
	public class EnemyShipBullController : MonoBehaviour
	{
		// Spawn point x coordinate in units
		[SerializeField]
		private float spawnX;
		// Spawn point y offset in units
		[SerializeField]
		private float spawnOffsetY;

		// Stores the position of the object
		// at the first spawn (standby)
		private Vector3 originPosition;

		/// <summary>
		/// Seconds from the start of the ray's fade-in until its collider is turned off.
		/// </summary>
		[SerializeField]
		private float AttackTime = 5.5f;

		[SerializeField]
		private GameObject PurpleRay;

		[SerializeField]
		private GameObject BackFire;

		private Rigidbody2D rigidBody2D;
		private AudioSource audioSource;
		private bool collidedWithFriendlyObject;

		[SerializeField]
		private EffectsPoolManager ExplosionsBigPM;

		void Awake ()
		{
			//Save the position of the object
			originPosition = transform.position;
			// Get the rigidbod2d that controls the movement of the ship.
			rigidBody2D = GetComponent<Rigidbody2D> ();
			// Get the audio source
			audioSource = GetComponent<AudioSource> ();

			//disable purple ray
			PurpleRay.GetComponent<BoxCollider2D> ().enabled = false;
		}


		/// <summary>
		/// Each enable restarts from the stored origin at a random y within ±spawnOffsetY. The
		/// fly-in takes 2.5 s before the ray starts.
		/// </summary>
		private void OnEnable ()
		{
			// Restore the initial ship position
			transform.position = originPosition;
			// Generate a random y valur around (-spawnOffsetY, spawnOffSetY)
			float spawnY = Random.Range (-spawnOffsetY, spawnOffsetY);

			//start moving
			rigidBody2D.DOMove (new Vector2 (spawnX, spawnY), 2.5f)
				.OnComplete (() => ActivatePurpleRay ());
		}

		void ActivatePurpleRay ()
		{
			// Sequence: 1.5 s fade-in, then collider and BackFire on. After AttackTime, collider
			// off and 1.5 s fade-out, then a 2.5 s flight back and deactivation.
			audioSource.Play ();
			//acivate purple ray
			PurpleRay.SetActive (true);
		
			//make him appear
			PurpleRay.GetComponent<SpriteRenderer> ().DOFade (1f, 1.5f).OnComplete (() => SetPurpleRay ());

			//make him dissapear after 5.5 seconds
			if (!collidedWithFriendlyObject) {
				// The timed shutdown starts only when the ship was not destroyed meanwhile.
				StartCoroutine (DeactivatePurpleRay ());
			}
		}

		IEnumerator DeactivatePurpleRay ()
		{
			yield return new WaitForSeconds (AttackTime);

			//hide BackFire
			PurpleRay.transform.GetChild (0).gameObject.SetActive (false);
			//disable collider
			PurpleRay.GetComponent<BoxCollider2D> ().enabled = false;
			//make him dissapear
			PurpleRay.GetComponent<SpriteRenderer> ().DOFade (0f, 1.5f).OnComplete (() => ResetEnemyShipBull ());
		}

		void SetPurpleRay ()
		{
			PurpleRay.GetComponent<BoxCollider2D> ().enabled = true;
			PurpleRay.transform.GetChild (0).gameObject.SetActive (true);
		}

		void ResetEnemyShipBull ()
		{
			audioSource.Stop ();
			//deactivate purple ray
			PurpleRay.SetActive (false);
			//move ship
			rigidBody2D.DOMove (originPosition, 2.5f).OnComplete (() => Deactivate ());
		}

		void DestroyShip ()
		{
			AudioController.PlaySound ("explosion", AudioController.StreamGroup.FX);
		
			//make him no effects from PurpleRay
			collidedWithFriendlyObject = true;
		
			StopCoroutine (DeactivatePurpleRay ());
		
			//destroy ship
			ExplosionsBigPM.ActivateEffect (transform.position);
		
			// The ray is hidden here because Deactivate does not hide it.
			PurpleRay.SetActive (false);
			Deactivate ();
		}

		void Deactivate ()
		{

			// This needs SpaceFlyController.instance. A crystal or bonus drops both on retreat and
			// on destruction. Killing the tweens stops a pending OnComplete from firing on the
			// pooled object.
			SpaceFlyController.instance.ActivateCrystalOrBonus50 (transform.position);
			// Reset the tweener
			rigidBody2D.DOKill ();
			PurpleRay.GetComponent<SpriteRenderer> ().DOKill ();
			// Deactivate the game object
			gameObject.SetActive (false);
		
			//make him effects from PurpleRay
			collidedWithFriendlyObject = false;
		}

		void OnTriggerStay2D (Collider2D other)
		{
			// Contacts count only while the sprite is visible, so overlaps at the off-screen
			// origin are ignored.
			if (GetComponent<SpriteRenderer> ().isVisible) { 
				// Station or Saver contact destroys the ship and costs the player 3.
				if (other.tag == "Station" || other.tag == "Saver") {
					DestroyShip ();
					//hit spaceship;
					SpaceShipController.Instance.MakeDamage (3);
				}
			
				// Rockets are matched by name prefix, and only while the ray is active.
				if (PurpleRay.activeSelf && other.name.StartsWith ("RageRocket"))
					DestroyShip ();
			}
		}
	}
}
