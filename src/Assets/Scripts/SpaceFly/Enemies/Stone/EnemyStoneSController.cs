/*
 * Drives a pooled small asteroid; the parent object must hold EnemyAsteroidsPoolManager. Each
 * enable starts a 3.5 s lifetime, tweens the body to x = -16 along one of three paths and spins
 * it, alternating direction through a static flag. Unlike the medium asteroid, it has no sprite
 * reset or health. While visible, a projectile hit plays an explosion, pools an enemy projectile
 * and may drop a crystal. A Saver, RageRocket or Station contact removes it, and a Station contact
 * deals 1 damage.
 */
using System.Collections.Generic;
using DG.Tweening;

using UnityEngine.SceneManagement;
using SpaceFly;
using SpaceFly.GameController;
using SpaceShooter;

using UnityEngine;
using System.Collections;

namespace SpaceFly
{
	public class EnemyStoneSController : MonoBehaviour
	{

		[SerializeField] 
		private float endValueY = 5;
		
		/// <summary>
		/// This flag is separate from the medium asteroid's, so each asteroid size alternates its
		/// spin independently.
		/// </summary>
		private static bool even;
		
		private Rigidbody2D rigidBody2d;
		private EnemyAsteroidsPoolManager enemyAsteroidsPoolManager;

		private void Awake()
		{
			rigidBody2d = GetComponent<Rigidbody2D>();
			enemyAsteroidsPoolManager = transform.parent.GetComponent<EnemyAsteroidsPoolManager>();
		}

		void OnEnable()
		{
			StartCoroutine(DeactivateStoneAfterLifetime());
			float rand = Random.value;

			// Random.value examples: 0.1 flies level for STONE_S_FLY_TIME, 0.4 heads for y =
			// endValueY and 0.9 heads for y = -endValueY, the last two over 3.375 s.
			if (rand >= 0 && rand <= 0.33f)
			{
				rigidBody2d.DOMove(new Vector2(-16, transform.position.y), Constants.STONE_S_FLY_TIME).SetEase(Ease.Linear);
			}
			else if (rand > 0.33f && rand <= 0.66f)
			{
				rigidBody2d.GetComponent<Rigidbody2D>().DOMove(new Vector2(-16, endValueY), 3.375f).SetEase(Ease.Linear);
			}
			else if (rand > 0.66f && rand <= 1)
			{
				rigidBody2d.GetComponent<Rigidbody2D>().DOMove(new Vector2(-16, -endValueY), 3.375f).SetEase(Ease.Linear);
			}

			float randVelocity = Random.Range(30f, 35f);
			if (even)
			{
				GetComponent<Rigidbody2D>().angularVelocity = randVelocity;
			}
			else
			{
				GetComponent<Rigidbody2D>().angularVelocity = -randVelocity;
			}

			even = !even;
		}

		void OnTriggerEnter2D(Collider2D other)
		{
			// Contacts count only while the sprite is visible to a camera.
			if (GetComponent<SpriteRenderer>().isVisible)
			{
				if (other.tag == "Shell" || other.tag == "EnemyShell" || other.tag == "EnemyArrow" || other.tag == "EnemyBomb")
				{
					AudioController.PlaySound("explosion", AudioController.StreamGroup.FX, 1f, false, 1f);

					// The enemy projectile goes back to its own pool before the asteroid's removal
					// is scheduled.
					if (other.tag == "EnemyShell")
					{
						EnemyShellsPoolManager.Instance.DeactivateShell(other.transform);
					}
					else if (other.tag == "EnemyArrow")
					{
						EnemyArrowsPoolManager.Instance.DeactivateBubble(other.transform);
					}
					else if (other.tag == "EnemyBomb")
					{
						EnemyBombsPoolManager.Instance.DeactivateBomb(other.transform);
					}
					
					// Passing true for any non-"Shell" tag picks the purple explosion.
					StartCoroutine(DeactivateStoneAfterShell(other.tag != "Shell"));
				}
				else if (other.tag == "Saver" || other.name.StartsWith("RageRocket"))
				{
					AudioController.PlaySound("explosion", AudioController.StreamGroup.FX, 1f, false, 1f);
					StartCoroutine(DeactivateStoneAfterSpaceship());
				}
				else if (other.tag == "Station")
				{
					AudioController.PlaySound("explosion", AudioController.StreamGroup.FX, 1f, false, 1f);
					StartCoroutine(DeactivateStoneAfterSpaceship());
					
					// A Station contact costs 1 damage here, against 2 for the medium asteroid.
					SpaceShipController.Instance.MakeDamage(1);
				}
			}//isVisible
		}
		
		IEnumerator DeactivateStoneAfterLifetime()
		{
			// The lifetime is slightly longer than the 3.375 s diagonal tweens.
			yield return new WaitForSeconds(3.5f);
			enemyAsteroidsPoolManager.DeactivateAsteroid(transform);
		}

		private IEnumerator DeactivateStoneAfterShell(bool isEnemy)
		{
			yield return new WaitForSeconds(0.05f);
			
			if (isEnemy)
			{
				PurpleExplosionsPoolManager.Instance.ActivateExplosion(transform.position);
				transform.GetChild(0).GetComponent<ParticleSystem>().Play();
			}
			else
			{
				GreenExplosionsPoolManager.Instance.ActivateExplosion(transform.position);
				transform.GetChild(0).GetComponent<ParticleSystem>().Play();
			}

			enemyAsteroidsPoolManager.DeactivateAsteroid(transform);
			
			// The range 0 to 3 gives a 25% crystal chance.
			int randVal = Random.Range(0, 4);
			
			if(randVal == 0)
			{
				SpaceFlyController.instance.ActivateCrystal(transform.position);
			}
		}
		
		private IEnumerator DeactivateStoneAfterSpaceship()
		{
			yield return new WaitForSeconds(0.05f);
			enemyAsteroidsPoolManager.DeactivateAsteroid(transform);
		}
	}
}
