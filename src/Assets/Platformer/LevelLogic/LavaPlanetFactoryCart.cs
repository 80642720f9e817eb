/*
 * Moves a cart around a rectangular loop inside the configured limits, turning at each edge and
 * rotating its engine transform to match, while the gear transforms spin. Each physics update
 * first checks the limits and may change direction, then sets the velocity from the current
 * direction. The cart reports a horizontal speed through IMovableHandler and starts or stops its
 * AudioSource on pool activation or deactivation. It reports itself as alive and as needing
 * updates at all times.
 */
using DG.Tweening;
using Platformer.LevelLogic;
using Platformer.Stats;
using UnityEngine;

namespace Platformer.LevelLogic
{
    [RequireComponent(typeof(Rigidbody2D))]
    [RequireComponent(typeof(AudioSource))]
    public class LavaPlanetFactoryCart : MonoBehaviour, IElementInPool, IMovableHandler, INowAliveHandler, IRequiredUpdateHandler, IUpdatePhisicHandler
    {
        [SerializeField]
        private float movementSpeed;
        [SerializeField]
        private Vector2 movementDirection;
        [SerializeField]
        private ConstraintCoord2D limits;
        [SerializeField]
        private Transform[] gearsLeft, gearsRight;
        [SerializeField]
        private Transform engineTran;

        private Rigidbody2D rigidbody2D;

        private void Awake()
        {
            rigidbody2D = GetComponent<Rigidbody2D>();
        }

        /// <summary>
        /// Turns the cart when it passes a limit on its current axis. Moving right past the x limit
        /// while below the y max turns it up (engine 0°). Moving up past the y limit with x beyond
        /// the x max turns it left (90°). Moving left past the x limit while above the y max turns
        /// it down (180°). Moving down past the y limit turns it right (270°). Together these trace
        /// an anticlockwise loop, and each turn starts a one-second DOTween rotation of the engine.
        /// </summary>
        protected void CheckForLimitPosition()
        {
            if (movementDirection.x != 0)
            {
                // Only the x bounds are tested while the cart moves horizontally. The bool tells
                // IsOutOfLimits whether the motion is toward positive x.
                if (limits.xAxis.IsOutOfLimits(transform.position.x, movementDirection.x > 0))
                {
                    if (limits.yAxis.max < transform.position.y)
                    {
                        movementDirection = Vector2.down;
                        engineTran.DOLocalRotate(Vector3.forward * 180, 1);
                    }
                    else
                    {
                        movementDirection = Vector2.up;
                        engineTran.DOLocalRotate(Vector3.zero, 1);
                    }
                }
            }
            else if (movementDirection.y != 0)
            {
                // This mirrors the horizontal case: only the y bounds are tested, and the flag
                // tells IsOutOfLimits whether the motion is toward positive y.
                if (limits.yAxis.IsOutOfLimits(transform.position.y, movementDirection.y > 0))
                {
                    if (limits.xAxis.max < transform.position.x)
                    {
                        movementDirection = Vector2.left;
                        engineTran.DOLocalRotate(Vector3.forward * 90, 1);
                    }
                    else
                    {
                        movementDirection = Vector2.right;
                        engineTran.DOLocalRotate(Vector3.forward * 270, 1);
                    }
                }
            }
        }

        #region IMovableHandler
        /// <summary>
        /// Returns half the signed horizontal speed, and 0 while the cart moves vertically. For
        /// example, a movementSpeed of 4 heading left gives -2.
        /// </summary>
        public float GetSpeed()
        {
            if(movementDirection.x == 0)
                return 0;
            
            return (movementDirection.x > 0 ? movementSpeed : -movementSpeed) * 0.5f;
        }

        public float GetSpeedIncrease()
        {
            return 1.5f;
        }
        #endregion

        #region IUpdatePhisicHandler

        public void UpdatePhisic()
        {
            CheckForLimitPosition();
            // Velocity is reassigned on every step from direction and speed, so the cart moves at
            // movementSpeed along its current axis.
            rigidbody2D.velocity = movementDirection * movementSpeed;
            // Gears turn movementSpeed degrees per step. The left gears turn about -z and the
            // right gears about +z, so the two sides spin in opposite senses.
            for (var i = 0; i < gearsLeft.Length; i++)
            {
                gearsLeft[i].Rotate(Vector3.back * movementSpeed);
            }
            for (var i = 0; i < gearsRight.Length; i++)
            {
                gearsRight[i].Rotate(Vector3.forward * movementSpeed);
            }
        }

        public bool IsRequiredUpdate()
        {
            return true;
        }
        #endregion

        #region IElementInPool
        public void Activate(Vector3 spawnPosition, bool isAgression = false)
        {
            GetComponent<AudioSource>().Play();
        }

        public void Deactivate()
        {        
            GetComponent<AudioSource>().Stop();
        }

        public GameObject GetInstance()
        {
            return gameObject;
        }
        public string GetDistinctive()
        {
            return "FactoryCart";
        }

        public void SetSpecificParams(object component)
        {
        }
        #endregion

        #region INowAliveHandler

        public bool IsNowAlive()
        {
            return true;
        }
        #endregion
    }
}
