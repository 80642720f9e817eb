/*
 * Rolling boulder attack. At start it picks a roll direction toward the current player, and then
 * each physics step sets a constant horizontal speed and a matching spin, while gravity keeps
 * control of vertical motion. It destroys itself after lifeTime seconds, or earlier when a boss
 * passed to OnBossDie dies.
 */
using UnityEngine;

namespace Platformer.Enemy
{
    [RequireComponent(typeof(Rigidbody2D))]
    public class RollingStoneAttack : MonoBehaviour
    {
        [SerializeField] private float rollSpeed = 9f;
        [SerializeField] private float angularSpeed = 360f;
        [SerializeField] private float lifeTime = 8f;

        private Rigidbody2D rigidbody2D;
        private StatsSystem boss;
        /// <summary>
        /// -1, rolling left, is kept when no player exists at Start.
        /// </summary>
        private float direction = -1f;

        private void Awake()
        {
            rigidbody2D = GetComponent<Rigidbody2D>();
        }

        private void Start()
        {
            // Mathf.Sign returns 1 for zero, so a player at exactly the same x makes the stone
            // roll right.
            if (PlayerController.CurrentPlayer)
                direction = Mathf.Sign(PlayerController.CurrentPlayer.transform.position.x - transform.position.x);

            // Called by method name, so renaming DestroyStone silently stops the timeout.
            Invoke("DestroyStone", lifeTime);
        }

        private void FixedUpdate()
        {
            rigidbody2D.velocity = new Vector2(direction * rollSpeed, rigidbody2D.velocity.y);
            // The spin sign is opposite to the roll, so a stone rolling right (direction 1) gets
            // angular velocity -360, which turns clockwise as a rolling wheel would.
            rigidbody2D.angularVelocity = -direction * angularSpeed;
        }

        private void OnDestroy()
        {
            // Unhooks from the boss event so the boss never calls back into a destroyed stone.
            if (boss)
                boss.OnDied -= Boss_OnDied;
        }

        public void OnBossDie(StatsSystem boss)
        {
            this.boss = boss;
            boss.OnDied += Boss_OnDied;
        }

        private void Boss_OnDied(StatsSystem boss)
        {
            DestroyStone();
        }

        private void DestroyStone()
        {
            Destroy(gameObject);
        }
    }
}
