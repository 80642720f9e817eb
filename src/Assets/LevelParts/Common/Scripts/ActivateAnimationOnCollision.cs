/*
 * On the first collision with a Player-tagged collider, plays the named clip and, if destroyDelay
 * is positive, destroys the object after that many seconds; any later collisions are ignored.
 */
using UnityEngine;

namespace Platformer.LevelLogic
{
    public class ActivateAnimationOnCollision : MonoBehaviour
    {
        public Animation mainAnimator;

        public string animationName;
        private bool isActive = true;

        public float destroyDelay = -1;

        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (isActive && collision.collider.CompareTag("Player"))
            {
                isActive = false;
                mainAnimator.Play(animationName);

                if (destroyDelay > 0)
                {
                    Destroy(transform.gameObject, destroyDelay);
                }
            }
        }
    }
}
