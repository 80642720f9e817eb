/*
 * Drives one pooled asteroid: it rotates and drifts left each physics step and loses health when
 * hit. On destruction it plays an explosion, scatters its parts and, five seconds later, restores
 * them and returns itself to AsteroidPool. Start randomises rotation, speed and scale, and the
 * first asteroid to start stores part positions in a static array used for every reset. WreckAwake
 * sets maximum health and WreckOnEnable refills it on each reuse.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SpaceFly.Enemies.Asteroid
{
	public class AsteroidMain : MonoBehaviour, IWreckBehaviour
	{
		#region Variables to configure
		public List<GameObject> objParts;
		public EffectsPoolManager bigExplosions;
		#endregion
		
		#region Local variables and others
		private float _maxHealth = 2f;
		private Vector2 nextPosition;
		private float randSpeedAstr;
		private int randRotation;
		private float randSpeedRotation;
		private float randScaleAstr;
		public bool isRotate = true;
		public bool isMove = true;
		private float _currentHealth;
		private static Vector3[] defaultObjParts;
		private static bool activatedOnce;
		#endregion
		
		#region Methods
		
		void Start ()
		{
			//-Rotation
			randRotation = Random.Range(0, 3);
			// Rotation speed is degrees added per physics step, 0 to 1.5. Integer Random.Range
			// excludes its upper bound, so the axis choice above is 0, 1 or 2, and the pool delay
			// set below is 3 or 4, last written by whichever asteroid starts last.
			randSpeedRotation = Random.Range (0f, 1.5f);
			//-Movemnt
			AsteroidPool.Inst.speedGeneration = Random.Range(3, 5);
			randSpeedAstr = Random.Range(1f, 2f);
			//-Scale
			randScaleAstr = Random.Range (0.4f, 0.8f);
			transform.localScale = new Vector3 (randScaleAstr, randScaleAstr, randScaleAstr);
			//-ObjParts
			if (!activatedOnce) 
			{
				// activatedOnce is static, so this capture runs once for all asteroids, before any
				// part has been scattered.
				defaultObjParts = new Vector3[objParts.Count];

				for (int i = 0; i < defaultObjParts.Length; i++)
				{
					defaultObjParts [i] = objParts [i].transform.localPosition;
				}
				activatedOnce = true;
			}
		}
		
		void FixedUpdate ()
		{
			if (isRotate)
			{
				// Choice 0 spins about y, 1 about Vector3.left, and 2 applies both each step.
				if (randRotation == 0)
				{
					Quaternion upRotation = Quaternion.AngleAxis(randSpeedRotation, Vector3.up);
					transform.rotation *= upRotation;
				}
				else if (randRotation == 1)
				{
					Quaternion leftRotation = Quaternion.AngleAxis(randSpeedRotation, Vector3.left);
					transform.rotation *= leftRotation;
				}
				else if (randRotation == 2)
				{
					Quaternion leftRotation = Quaternion.AngleAxis(randSpeedRotation, Vector3.left);
					transform.rotation *= leftRotation;
					Quaternion upRotation = Quaternion.AngleAxis(randSpeedRotation, Vector3.up);
					transform.rotation *= upRotation;
				}
			}
			
			if (isMove)
			{
				// Inside FixedUpdate deltaTime is the fixed step, so speed 1.5 at 0.02 moves 0.03
				// units left per step.
				nextPosition.Set(transform.position.x - randSpeedAstr * Time.deltaTime, transform.position.y);
				gameObject.GetComponent<Rigidbody2D>().MovePosition(nextPosition);
			}
		}
		
		private void OnTriggerEnter2D(Collider2D collision)
		{
			WreckOnTriggerEnter2D(collision);
		}

		#region IWreckBehaviour Implementation
		
		public void WreckAwake(float health)
		{
			_maxHealth = health;
		}


		public void WreckStart()
		{
		
		}

		
		public void WreckOnEnable()
		{
			_currentHealth = _maxHealth;
		}

		
		public void WreckOnTriggerEnter2D(Collider2D other)
		{
			// Touching the player ship deals 3 damage through its static Instance and destroys the
			// asteroid; a rage rocket or anything tagged Saver destroys it without damage.
			if (other.GetComponent<SpaceShipController>() !=null)
			{
				SpaceShipController.Instance.MakeDamage(3);
				
				DestroyAsteroid();
			}
			
			else if (other.GetComponent<RageRocketController>() !=null || other.CompareTag("Saver"))
			{
				DestroyAsteroid();
			}
		}


		/// <summary>
		/// Each call lowers health by one, so with a maximum of 2 the second hit destroys the
		/// asteroid.
		/// </summary>
		public void TakeDamage(float damage)
		{
			_currentHealth--;

			if (_currentHealth <= 0)
			{
				DestroyAsteroid();
			}
		}
		
		#endregion
		
		private void DestroyAsteroid()
		{
			bigExplosions.ActivateEffect (transform.position);
			// Disabling the collider stops further triggers while the parts fly apart; drift
			// continues because only isRotate is cleared.
			GetComponent<CircleCollider2D>().enabled = false;
			isRotate = false;

			for (int i = 0; i<objParts.Count; i++)
			{
				objParts[i].GetComponent <Rigidbody2D>().AddForce(SpawnRandomForce(), ForceMode2D.Impulse);
				objParts[i].GetComponentInChildren <ParticleSystem>().Play();
			}
			
			AudioController.PlaySound(Random.value <= 0.5f?"vzriv_1":"vzriv_2",
				AudioController.StreamGroup.FX, 0.2f);
			
			// ResetOnDeactivate is invoked by name after five seconds, so renaming that method
			// breaks the delayed return to the pool.
			Invoke("ResetOnDeactivate", 5f);
		}
		
		private Vector2 SpawnRandomForce()
		{
			var randX = Random.Range(-1f, 1f);
			var randY = Random.Range(-1f, 1f);
			
			// Axis values within 0.1 of zero are replaced by 0.2 to 0.6, so −0.05 becomes for
			// instance 0.4; after the 0.001 scale each axis is at most 0.001.
			randX = Mathf.Abs (randX) < 0.1f ? Random.Range(0.2f, 0.6f) : randX;
			randY = Mathf.Abs (randY) < 0.1f ? Random.Range(0.2f, 0.6f) : randY;
			
			return new Vector2(randX, randY) * 0.001f;
		}
		
		/// <summary>
		/// Restores rotation, the collider and part positions before returning to the pool, so the
		/// next WreckOnEnable starts from a whole asteroid.
		/// </summary>
		public void ResetOnDeactivate()
		{
			isRotate = true;
			GetComponent<CircleCollider2D> ().enabled = true;
			
			for (int i = 0; i<objParts.Count; i++)
			{
				objParts [i].transform.localPosition = defaultObjParts [i];
			}
			
			AsteroidPool.Inst.Deactivate(transform);
		}

		#endregion
	}
}
