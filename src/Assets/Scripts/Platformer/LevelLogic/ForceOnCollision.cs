/*
 * Damages on contact through the base class, then knocks the target back horizontally away from
 * this object. A target with a stun handler is stunned for half a second and pushed through that
 * handler's rigidbody. Any other target is pushed through its own Rigidbody2D, if it has one.
 */
namespace Platformer.LevelLogic
{
    using UnityEngine;

    public class ForceOnCollision : DamageOnCollision
    {
        public Vector2 force;

        protected override void TargetEnter(Collider2D collision)
        {
            base.TargetEnter(collision);

            IStunningHandller stunning = collision.GetComponent<IStunningHandller>();

            Rigidbody2D rigidbody;

            if (stunning != null)
            {
                stunning.SetStunned(0.5f, false);
                rigidbody = stunning.rigidbody2D;
            }
            else
            {
                rigidbody = collision.GetComponent<Rigidbody2D>();
            }

            if (rigidbody)
            {
                // Only the sign of force.x changes, and it is written back to the field, so the
                // pushing side is chosen again on every contact.
                if (transform.position.x < collision.transform.position.x)
                {
                    force.x = Mathf.Abs(force.x);
                }
                else
                {
                    force.x = -Mathf.Abs(force.x);
                }

                rigidbody.velocity = Vector2.zero;
                // Velocity is zeroed and the impulse is scaled by mass, so the target's new
                // velocity equals force. Example: force (5, 3) with the target on the left gives
                // velocity (-5, 3).
                rigidbody.AddForce(force * rigidbody.mass, ForceMode2D.Impulse);
            }
        }
    }
}
