/*
 * Drives a ground enemy that patrols, chases the player and then hurts them at close range. The
 * trigger callbacks move it out of patrol and back into it. UpdateLogicAction switches between
 * chasing and attacking by distance and deals timed damage. UpdatePhisic moves or turns the body
 * according to the current state. The anger trigger is enlarged when aggression starts and set
 * back to its default size whenever the chase is dropped.
 */
using UnityEngine;

namespace Platformer.Enemy
{
    public class CleshController : EnemyGroundCore
    {
        /// <summary>
        /// Passed to Move while chasing, so the chase speed differs from the patrol speed.
        /// </summary>
        [Space(5)] [SerializeField] private float moveToTargetSpeedMultiplier = 0;
        /// <summary>
        /// Seconds of attack time needed between two hits, measured against timeForDamagingPlayer.
        /// </summary>
        [SerializeField] private float delayForDamagingPlayer = 0;
        private float timeForDamagingPlayer;

        private void Start()
        {
            base.Start();
            SetRandomStartPosition();
        }

        protected void OnTriggerEnter2D(Collider2D collision)
        {
            if (statsSystem.IsDied)
            {
                return;
            }
            // Aggression starts only from patrol, so entering again during a chase or an attack
            // does not multiply the anger zone a second time.
            if (stateLogic == EnemyStateLogic.SearchTarget && collision.CompareTag("Player"))
            {
                AgressionEnable();
            }
        }

        protected void OnTriggerExit2D(Collider2D collision)
        {
            if (statsSystem.IsDied)
            {
                return;
            }
            if (collision.CompareTag("Player"))
            {
                // StopActivity acts only in MoveToTarget, so leaving the trigger during an attack
                // does not end the attack.
                StopActivity();
            }
        }

        protected override void UpdateLogicAction()
        {
            if (stateLogic == EnemyStateLogic.MoveToTarget)
            {
                // Compares squared distance with 4 squared to avoid a square root.
                if ((playerController.transform.position - transform.position).sqrMagnitude < 16f) // 4 meters
                {
                    stateLogic = EnemyStateLogic.AttackTarget;
                    StopMoveXRigidbody();
                    SetMove(false, true, false);
                    animator.SetBool("IsAttack", true);                   
                }
            }
            if (stateLogic == EnemyStateLogic.AttackTarget)
            {
				// While the player has no control, the range check, the damage and the timer all
				// stop.
				if (playerController.PlayerHasNoControl())
				{
					return;
				}
                // The leave threshold of 20 (about 4.47 units) is above the enter threshold of 16,
                // so a player standing near 4 units does not make the state flip every frame.
                if ((playerController.transform.position - transform.position).sqrMagnitude > 20f) // Bigger then 4 meters
                {
                    stateLogic = EnemyStateLogic.MoveToTarget;                  
                    animator.SetBool("IsAttack", false);
                    SetMove(true, true, false);                  
                    return;
                }
                LookAtTarget(playerController.transform.position);
                // The timer is reset only after a hit, so time left over from an earlier attack
                // carries into the next one.
                if (timeForDamagingPlayer > delayForDamagingPlayer)
                {
                    playerController.statsPlayer.TakeDamage(damage);
                    timeForDamagingPlayer = 0;
                }
                // Added after the check, so with a delay of 0 the first hit lands on the second
                // attack frame, when the timer is already above 0.
                timeForDamagingPlayer += Time.deltaTime;
            }
        }

        public override void UpdatePhisic()
        {
            if (isMove)
            {
                switch (stateLogic)
                {
                    case EnemyStateLogic.SearchTarget:
                        // On patrol, reaching the limit turns the body and skips movement for this
                        // tick.
                        if (IsLimitPosition())
                        {
                            Flip(true);
                            return;
                        }
                        if (IsNecessaryOverrideTheBarrier())
                        {
                            return;
                        }
                        Move();
                        break;
                    case EnemyStateLogic.MoveToTarget:
                        // The chase is dropped at the limit only when holdPosition is set; this
                        // path resets the zone but, unlike StopActivity, does not call
                        // HideAttention.
                        if (holdPosition && IsLimitPosition())
                        {
                            Flip(false);
                            stateLogic = EnemyStateLogic.SearchTarget;
                            colliderAngerZone.size = defaultSizeAngerZone;
                            return;
                        }
                        if (IsNecessaryOverrideTheBarrier())
                        {
                            return;
                        }
                        LookAtTarget(playerController.transform.position);
                        Move(moveToTargetSpeedMultiplier);
                        break;
                    default:
                        break;
                }
            }
        }


        protected override void StopActivity()
        {
            if (stateLogic == EnemyStateLogic.MoveToTarget)
            {
                stateLogic = EnemyStateLogic.SearchTarget;
                colliderAngerZone.size = defaultSizeAngerZone;
                HideAttention();
            }
        }

        public override void SetDieAnimation(bool isDie)
        {
            animator.SetBool("IsDie", isDie);
        }

        public override void Activate(bool isAgression = false)
        {
            base.Activate(isAgression);
            SetMove(true, true, false);
            SetNoShadowAnimation(false);
            animator.SetBool("IsAttack", false);
            if (isAgression)
            {
                AgressionEnable();
            }
        }

        protected override void OnTakeDamage(StatsSystem.DamageEventHandler damageEventHandler)
        {
            base.OnTakeDamage(damageEventHandler);
            // Damage taken while on patrol starts a chase unless the event is marked as the latest
            // damage; this path does not enlarge the anger zone.
            if (stateLogic == EnemyStateLogic.SearchTarget)
            {
                if (damageEventHandler.isLatestDamageTaken == false)
                {
                    stateLogic = EnemyStateLogic.MoveToTarget;
                }
            }
        }

        protected override void OnDied(StatsSystem statsSystem)
        {
            // Movement and the attack animation stop before the base death handling runs.
            SetMove(false, true, false);
            animator.SetBool("IsAttack", false);
            base.OnDied(statsSystem);
        }

        private void AgressionEnable()
        {
            BecameVisible();
            stateLogic = EnemyStateLogic.MoveToTarget;
            // Multiplies the current size, so each call enlarges it again; callers check the state
            // first.
            colliderAngerZone.size *= multiplSizeAngerZone;
            ShowAttention();
        }
    }
}
