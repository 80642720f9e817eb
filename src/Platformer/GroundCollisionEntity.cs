/*
 * Reports landing and leaving ground to an IGroundWalker from a trigger circle. Leaving is delayed
 * by Invoke, 0.15 s for ground and 0.2 s for movable objects, and a new contact cancels it, so
 * short gaps do not count as falls. Once airborne, CheckOnGround polls the ground layer as a
 * backup landing check. Contact with objects tagged Movable stores their IMovableHandler, so the
 * speed helpers add that platform's speed. The collider stays disabled until SetGroundWalker
 * supplies a walker.
 */
using UnityEngine;

namespace Platformer
{
	public class GroundCollisionEntity : MonoBehaviour
	{
		/// <summary>
		/// Starts true. This class only reads it, to decide whether FallToTheGround or EntityInAir
		/// should fire.
		/// </summary>
		public bool IsGrounded { set; get; }
		private IGroundWalker iGroundWalker;

		private IMovableHandler iMovablePlatform;

		private bool groundIsMovable;

		[SerializeField] private CircleCollider2D groundCollision;
		private int groundLayer;

		private void Awake()
		{
			IsGrounded = true;
			groundLayer = LayerMask.GetMask("Ground");
			if(iGroundWalker == null)
			{
				// The walker is not assigned yet at Awake, so the trigger stays off until
				// SetGroundWalker enables it.
				groundCollision.enabled = false;
			}
		}

		private void OnTriggerExit2D(Collider2D collision)
		{
			try
			{
				// Reacts only when no ground-layer collider still touches, so stepping off one of
				// two adjacent ground pieces does not start the fall timer. Leaving a movable
				// object while still on ground only drops the platform reference.
				if(!groundCollision.IsTouchingLayers(groundLayer))
				{
					if(collision.CompareTag("Ground"))
					{
						groundIsMovable = false;
						iMovablePlatform = null;
						CancelInvoke("CheckOnGround");
						if(IsGrounded)
						{
							Invoke("EntityInAir", 0.15f);
						}
						return;
					}

					if(collision.CompareTag("Movable"))
					{
						groundIsMovable = false;
						iMovablePlatform = null;
						CancelInvoke("CheckOnGround");
						Invoke("EntityInAir", 0.2f);
					}
				}
				else if(collision.CompareTag("Movable"))
				{
					groundIsMovable = false;
					iMovablePlatform = null;
				}
			}
			catch
			{ }
		}

		private void OnTriggerEnter2D(Collider2D collision)
		{
			if(collision.CompareTag("Ground") || collision.CompareTag("DestroedEntity"))
			{
				CancelInvoke("CheckOnGround");
				CancelInvoke("EntityInAir");
				if(!IsGrounded)
				{
					iGroundWalker.FallToTheGround(false);
				}
				return;
			}

			if(collision.CompareTag("Movable"))
			{
				CancelInvoke("CheckOnGround");
				CancelInvoke("EntityInAir");
				if(!IsGrounded)
				{
					iGroundWalker.FallToTheGround(true);
				}

				iMovablePlatform = collision.GetComponent<IMovableHandler>();
				if(iMovablePlatform != null)
				{
					groundIsMovable = true;
				}
				return;
			}
		}

		public bool IsEnabled{ get { return groundCollision.enabled; } }

		public void SetGroundWalker(IGroundWalker iGroundWalker)
		{
			this.iGroundWalker = iGroundWalker;
			groundCollision.enabled = true;
		}

		private void CheckOnGround()
		{
			if(groundCollision.IsTouchingLayers(groundLayer))
			{
				CancelInvoke("CheckOnGround");

				if(!IsGrounded)
				{
					iGroundWalker.FallToTheGround(false);
				}
				return;
			}
		}

		public void JumpInstantly()
		{
			groundIsMovable = false;
			iMovablePlatform = null;

			groundCollision.enabled = false;
			iGroundWalker.BeInTheAir();
			// The trigger is re-enabled after 0.3 s, so the surface just left is not detected as
			// an immediate landing.
			Invoke("EnableCollider", 0.3f);
		}

		public float GetSpeedPlatform()
		{
			return groundIsMovable ? iMovablePlatform.GetSpeed() : 0f;
		}

		public float GetIncreaseSpeedPlatform()
		{
			return groundIsMovable ? iMovablePlatform.GetSpeedIncrease() : 0f;
		}

		public bool IsGroundedOnMovable
		{
			get{ return groundIsMovable; }
		}

		public float GetMovementSpeedOnGround(float inputSpeed, float directionSign)
		{
			if(groundIsMovable)
			{
				directionSign = Mathf.Sign(directionSign);
				// Example: input 3, direction -2 (sign -1), increase 0.5, platform speed 1 gives 3
				// - 0.5 + 1 = 3.5.
				return inputSpeed + (directionSign * iMovablePlatform.GetSpeedIncrease()) + iMovablePlatform.GetSpeed();
			}
			return inputSpeed;
		}

		public float GetMovementSpeedOnGround(float inputSpeed, bool isDirectionRight)
		{
			if(groundIsMovable)
			{
				return inputSpeed + (isDirectionRight ? iMovablePlatform.GetSpeedIncrease() : -iMovablePlatform.GetSpeedIncrease()) + iMovablePlatform.GetSpeed();
			}
			return inputSpeed;
		}

		private void EnableCollider()
		{
			groundCollision.enabled = true;
		}

		private void EntityInAir()
		{
			iGroundWalker.BeInTheAir();
			// Polling starts 1.5 s after going airborne and repeats every second until
			// CheckOnGround finds ground or a landing trigger cancels it.
			InvokeRepeating("CheckOnGround", 1.5f, 1f);
		}
	}
}
