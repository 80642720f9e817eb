/*
 * Flying drone that fires single bullets through ShotsController and, on death, throws one random
 * drone part at the camera. Outside the pool it flies toward its hover point at GetSpeed and stops
 * once within √2 units. In the pool it patrols inside the ConstraintCoord2D given by
 * SetSpecificParams. It reverses vertically at a y limit or every 2–5 s, and horizontally at an x
 * limit.
 */
using UnityEngine;
using DG.Tweening;

namespace Platformer.Enemy
{
    [RequireComponent(typeof(Attack.ShotsController))]
    public class EnemyFlyDroneCasing : EnemyFlyCore
    {
        [SerializeField]
        [Header("Tear asunder")]
        protected GameObject[] droneParts;

            protected ConstraintCoord2D bounds;
            protected Attack.ShotsController shotsController;
            protected float timeNextChangeDirection;
            protected Vector2 directionMovement;

        #region UnityFunc
        /// <summary>
        /// The new keyword hides the base Awake, so the base must be called first to fetch the
        /// rigidbody and stats.
        /// </summary>
        protected new void Awake()
        {
            base.Awake();
			shotsController = GetComponent<Attack.ShotsController>();
        }
		protected new void Start()
		{
            base.Start();
            // Bullets get the enemy's damage value once, after the base Start has run.
            shotsController.InitBullets(damage);
		}
        #endregion
    
        #region  IVisibleHandler
			public override void Activate(bool isAgression = false){
                base.Activate(isAgression);
                
                // Pooled patrol restarts heading left and up on each activation.
                directionMovement = new Vector2(-1f, 1f);

                // An aggressive activation marks the drone active, so updates start without
                // waiting for a visibility callback.
                if(isAgression)
                    BecameVisible();
            }
		#endregion

		#region  EnemyMovable
			protected override void Movement()
			{
				if (inPool) {
					MovementInPool ();
				}else{
                    Vector2 directionMovable = GetMovementDirection ();
        
                    // sqrMagnitude above 2 means farther than about 1.41 units. Once closer, the
                    // drone stops and isFirstAttack turns false, so later approaches use 60%
                    // speed.
                    if (directionMovable.sqrMagnitude > 2f) {
                        directionMovable = directionMovable.normalized;
                        rigidbody2D.velocity = directionMovable * GetSpeed();
                    }else{
                        if(rigidbody2D.velocity != Vector2.zero)
                            rigidbody2D.velocity = Vector2.zero;
                        
                        isFirstAttack = false;
                    }
				}
			}
            protected void MovementInPool(){
                Vector2 posMovable = rigidbody2D.position;

                // bounds must be set through SetSpecificParams before pooled movement runs. Each
                // axis check also receives the current direction sign.
                if ( bounds.yAxis.IsOutOfLimits(posMovable.y, directionMovement.y>0) || 
					timeNextChangeDirection < Time.time) {
                    directionMovement.y *= -1;
                    timeNextChangeDirection = Time.time + Random.Range (2f, 5f);
                }
                if ( bounds.xAxis.IsOutOfLimits(posMovable.x, directionMovement.x>0) ) {
					directionMovement.x *= -1;
				}
                // Each physics step moves movementSpeed × fixedDeltaTime per axis, for example 3 ×
                // 0.02 = 0.06 units.
                rigidbody2D.MovePosition(posMovable + directionMovement * (movementSpeed*Time.fixedDeltaTime));
            }
            protected override void Attack(float angle) {
                base.Attack (angle);
                // The aim angle is converted to 90 − angle for the shot, so a target straight
                // below (angle 0) passes 90.
                shotsController.ActivateSingle(90f-angle, rendererHandler.IsRotatedRight);
            }
		#endregion

        public override string GetDistinctive(){
            return "FlyShootDrone";
        }
        protected override void OnDied(StatsSystem statsSystem)
        {
            // Also kills tweens on the transform, while the base kills those on the rigidbody.
            transform.DOKill(false);
            shotsController.DeactivateDefault();
            
            // With an empty array, nothing is thrown.
            if(droneParts.Length >0) {
                var droneObj = droneParts[Random.Range(0, droneParts.Length)];
                Camera.main.GetComponent<CameraPlatformer>().ThrowObjectInFace(droneObj);
            }

            base.OnDied(statsSystem);
        }
        public override void SetSpecificParams(float param1, float param2, float param3)
        {
        }
		public override void SetSpecificParams (object component)
		{
			// Only a ConstraintCoord2D is accepted; any other object leaves bounds unchanged.
			if (component is ConstraintCoord2D) {
                bounds = (ConstraintCoord2D) component;
			}
		}
    }
}
