/*
 * Shared state and rules for objects that patrol along one axis between limits. Subclasses call
 * CheckForLimitPosition before moving. It reverses facingRight when limits reports the current
 * coordinate out of range, and mirrors the x scale when flipTransform is set. Awake aligns the
 * scale sign with the starting direction, so later flips match the facing.
 */
using UnityEngine;

namespace Platformer.Background
{
    public class EndlessMoveCore : MonoBehaviour, IMovableHandler
    {
        #region Fields
        [SerializeField]
        protected ConstraintCoord limits;

        [SerializeField]
        protected bool isActive;
        [SerializeField]
        protected bool flipTransform;
        [SerializeField]
        protected bool facingRight;
        [SerializeField]
        protected float speed = 2;

        [SerializeField]
        protected bool isMoveHorizontal = true;
        #endregion

        #region HERO

        /// <summary>
        /// A positive x scale means facing right, a negative one facing left.
        /// </summary>
        protected void Awake()
        {
            if (flipTransform)
            {
                Vector3 theScale = transform.localScale;
                if (facingRight)
                    theScale.x = Mathf.Abs(theScale.x);
                else
                    theScale.x = -Mathf.Abs(theScale.x);
                transform.localScale = theScale;
            }
        }
        #endregion
        #region Logic

        public void SetActive(bool isActive)
        {
            this.isActive = isActive;
        }

        /// <summary>
        /// Half the signed speed: speed 2 facing left gives -1.
        /// </summary>
        public float GetSpeed()
        {
            return (facingRight ? speed : -speed) * 0.5f;
        }

        protected void CheckForLimitPosition()
        {
            // Reads world x for horizontal movement and world y for vertical movement.
            if (limits.IsOutOfLimits(isMoveHorizontal ? transform.position.x : transform.position.y, (facingRight)))
            {
                facingRight = !facingRight;

                if (flipTransform)
                {
                    Vector3 theScale = transform.localScale;
                    theScale.x *= -1;
                    transform.localScale = theScale;
                }
            }
        }

        public float GetSpeedIncrease()
        {
            return 1.5f;
        }
        #endregion

    } 
}
