/*
 * Moves the object back and forth each frame with Transform.Translate in local space, along x or
 * y, only while isActive, reversing whenever the inherited limit check reports it out of range.
 */
using UnityEngine;

namespace Platformer.Background
{
    public class EndlessMove : EndlessMoveCore
    {

        #region HERO
        private void Update()
        {
            if (isActive)
            {
                CheckForLimitPosition();

                if (flipTransform)
                    transform.Translate(((facingRight ? speed : -speed) * Time.deltaTime) * (isMoveHorizontal ? Vector3.right : Vector3.up));
                else
                    transform.Translate((facingRight ? speed : -speed) * Time.deltaTime * (isMoveHorizontal ? Vector3.right : Vector3.up));
            }
        }
        #endregion

       
    }
}
