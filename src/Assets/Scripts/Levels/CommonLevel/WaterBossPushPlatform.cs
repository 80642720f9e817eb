/*
 * Platform built on EndlessMovePhisic that punishes contact. When the player enters its trigger,
 * it damages them, pushes them away horizontally and fires a lightning effect, at most once per
 * second.
 */
using UnityEngine;
using Platformer.Background;

namespace Platformer.LevelLogic
{
    public class WaterBossPushPlatform : EndlessMovePhisic
    {
        [SerializeField] Vector2 force = Vector2.zero;
        [SerializeField] float damage;
        [SerializeField] LightningBoltScript lightningAttack = null;
        [SerializeField] Transform targetLightningPosition = null;

        private float timeNextAttack = 0;

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (timeNextAttack < Time.time && collision.CompareTag("Player"))
            {
                // One-second cooldown; entries inside that window do nothing.
                timeNextAttack = Time.time + 1f;
                // Only the sign of force.x changes, and its magnitude is kept. With the platform
                // at x = 0 and the player at x = 2, force.x turns positive and the push is to the
                // right. The new sign stays in the field until the next contact.
                if (transform.position.x < collision.transform.position.x)
                {
                    force.x = Mathf.Abs(force.x);
                }
                else
                {
                    force.x = -Mathf.Abs(force.x);
                }
                PlayerController.CurrentPlayer.statsPlayer.TakeDamage(damage, null);
                PlayerController.CurrentPlayer.PushInDirection(force, 0.5f);
                lightningAttack.Activate(true);
            }
        }
    }
}
