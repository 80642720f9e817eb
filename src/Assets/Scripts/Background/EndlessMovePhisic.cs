/*
 * Patrols through Rigidbody2D velocity instead of Translate, and can be sent to a point. While
 * isActive, each FixedUpdate runs the limit check and sets the velocity on the moving axis,
 * keeping the other axis's velocity. MoveToPoint turns patrolling off and moves the body to the
 * target, first horizontally and then vertically. It leaves isActive false until SetActive(true)
 * is called.
 */
using UnityEngine;
using System.Collections;

namespace Platformer.Background
{
    public class EndlessMovePhisic : EndlessMoveCore
    {
        #region Fields

        protected Rigidbody2D rigidbody2D;
        #endregion

        #region HERO
        /// <summary>
        /// Hides the base Awake, so it calls base.Awake to keep the scale setup.
        /// </summary>
        private void Awake()
        {
            base.Awake();
            rigidbody2D = GetComponent<Rigidbody2D>();
        }

        private void FixedUpdate()
        {
            if (isActive)
            {
                CheckForLimitPosition();
                
                if (isMoveHorizontal)
                    rigidbody2D.velocity = new Vector2(facingRight ? speed : -speed, rigidbody2D.velocity.y);
                else
                    rigidbody2D.velocity = new Vector2(rigidbody2D.velocity.x, facingRight ? speed : -speed);
            }

        }
        #endregion
        #region Logic

        public void MoveToPoint(Vector3 position)
        {
            StartCoroutine(MoveToPointAction(position));
        }

        private IEnumerator MoveToPointAction(Vector3 position)
        {
            isActive = false;

            // The first leg keeps the current y, so the body moves along x only.
            Vector2 nextPosition = position;
            nextPosition.y = transform.position.y;
    
            while (transform.position.x != nextPosition.x)
            {
                // Each fixed step covers speed × 4 × fixedDeltaTime: speed 2 at 0.02 s gives 0.16
                // units. MoveTowards never overshoots, so the exact target is reached.
                rigidbody2D.MovePosition(Vector2.MoveTowards(rigidbody2D.position, nextPosition, speed * 4 * Time.fixedDeltaTime));
                yield return new WaitForFixedUpdate();
            }
           
            nextPosition.y = position.y;
            while (transform.position.y != nextPosition.y)
            {
                rigidbody2D.MovePosition(Vector2.MoveTowards(rigidbody2D.position, nextPosition, speed * 4 * Time.fixedDeltaTime));
                yield return new WaitForFixedUpdate();
            }
             
            rigidbody2D.velocity = Vector2.zero;
        }
        #endregion
    }
}
