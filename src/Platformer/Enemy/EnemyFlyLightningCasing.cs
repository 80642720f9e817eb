/*
 * Drives a flying drone that approaches its target and, once close, strikes it with a lightning
 * bolt, damaging the current player. Movement sets the chase or attack state by distance, and
 * Attack places the bolt end on the target. With aggression, activation first flies the drone out
 * along the tunnel direction for one second. SetSpecificParams supplies that direction.
 */
using System.Collections;
using UnityEngine;

namespace Platformer.Enemy
{
    public class EnemyFlyLightningCasing : EnemyFlyCore
    {
        [SerializeField] protected Transform LightingEnd = null;
        [SerializeField] protected LightningBoltScript lightningBolt = null;
        [SerializeField] protected AudioSource attackSound = null;

        [SerializeField] [Header("Particles")] protected LightningBoltScript lightningHead;
        [SerializeField] protected ParticleSystem ParticleAttack1, ParticleAttack2;
        [SerializeField] protected ParticleSystem leftHeadParticle = null, rightHeadParticle = null;

        [SerializeField] protected GameObject objectInFace = null;

        /// <summary>
        /// A zero vector skips the fly-out movement.
        /// </summary>
        private Vector2 directionTunel = Vector2.zero;

        protected override void Attack(float angle)
        {
            base.Attack(angle);
            // The bolt ends at the target's position, while the damage always goes to
            // PlayerController.CurrentPlayer.
            LightingEnd.position = target.transform.position;
            lightningBolt.Activate(true);
            ParticleAttack1.Play(true);
            ParticleAttack2.Play(true);
            // Any exception from the attack sound is swallowed so the rest of the attack still
            // runs.
            try
            {
                attackSound.Play();
            }
            catch {}
            isFirstAttack = false;
            lightningHead.Activate(false);
            PlayerController.CurrentPlayer.statsPlayer.TakeDamage(damage);
        }

        protected override void Movement()
        {
            Vector2 direction = GetMovementDirection();
            // Beyond a squared length of 3.5 (about 1.87 units) the drone flies at GetSpeed along
            // the unit direction; within it the drone halts and switches to attacking.
            if (direction.sqrMagnitude > 3.5f)
            {
                direction = direction.normalized;
                rigidbody2D.velocity = direction * GetSpeed();
                stateLogic = EnemyStateLogic.MoveToTarget;
                lightningHead.Deactivate();
            }
            else
            {
                // Velocity is written only when it is not already zero.
                if (rigidbody2D.velocity != Vector2.zero)
                {
                    rigidbody2D.velocity = Vector2.zero;
                }
                stateLogic = EnemyStateLogic.AttackTarget;
            }
        }

        public override void Activate(bool isAgression = false)
        {
            base.Activate(isAgression);
            if (target == null)
            {
                SetTargetPlayer();
            }
            if (isAgression)
            {
                // Started by name so OnDied can stop it with StopCoroutine using the same string.
                StartCoroutine(nameof(MoveflyingOutOfPipe), isAgression);
            }
        }

        protected override void OnDied(StatsSystem statsSystem)
        {
            base.OnDied(statsSystem);
            lightningBolt.Deactivate();
            ParticleAttack1.Stop(true);
            ParticleAttack2.Stop(true);
            leftHeadParticle.Stop(true);
            rightHeadParticle.Stop(true);
            lightningHead.Deactivate();
            StopCoroutine("MoveflyingOutOfPipe");

            if (objectInFace)
            {
                Camera.main.GetComponent<CameraPlatformer>().ThrowObjectInFace(objectInFace);
            }
        }

        private IEnumerator MoveflyingOutOfPipe(bool isAgression)
        { 
            // Deactivated during the fly-out, which removes it from the chase and attack states.
            stateLogic = EnemyStateLogic.Deactivated;
            Vector2 directionTarget = target.transform.position - transform.position;
            SetFacing(directionTarget);

            float timeEnd = Time.time + 1f;
            if (directionTunel != Vector2.zero)
            {
                // Velocity is set every frame for one second; for example, direction (0, 1) and
                // speed 3 move the drone about 3 units up.
                Vector2 direction = directionTunel * movementSpeed;
                while (timeEnd > Time.time)
                {
                    rigidbody2D.velocity = direction;
                    yield return null;
                }
            }
            if (isAgression)
            {
                stateLogic = EnemyStateLogic.MoveToTarget;
            }
            else
            {
                stateLogic = EnemyStateLogic.SearchTarget;   
            }
            BecameVisible();
        }

        public override string GetDistinctive()
        {
            return "FlyLightningDrone";
        }

        public override void SetSpecificParams(float param1, float param2, float param3)
        {
            // Only the first two values are used, as the tunnel direction; the third is ignored.
            directionTunel = new Vector2(param1, param2);
        }
    }
}
