/*
 * Drives a ground enemy that patrols at half speed and, once the player enters its anger zone or
 * it is hit, charges at a speed that ramps up over time and hits the player on contact. Aggression
 * moves through stateLogic: SearchTarget patrols, AttackTarget charges, and Stopped pauses between
 * actions. Coroutines and Invoke calls bring it back to AttackTarget, and movement is resumed
 * through FreeMovement. On death it damages a nearby player before the shared ground-enemy death
 * handling runs. It overrides the base Move and Flip so speed builds up and each turn-around
 * stalls the wheel briefly.
 */
using UnityEngine;
using System.Collections;

namespace Platformer.Enemy
{
    [RequireComponent(typeof(StatsSystem))]
    public class EnemyRamWheelController : EnemyGroundCore
    {
        [SerializeField]
        private AudioClip attackSound;

        /// <summary>
        /// The sprites are shown on Activate and hidden on death, separately from the animator.
        /// </summary>
        [Header("Particles")]
        [SerializeField]
        private SpriteRenderer wheelSprite;

        [SerializeField]
        private SpriteRenderer gunSprite;

        [SerializeField]
        private ParticleSystem smokeRun;

        [SerializeField]
        private ParticleSystem explosionParticle;

        [SerializeField]
        private ParticleSystem energyWheel;

        [SerializeField]
        private ParticleSystem lighting;

        [Space(5)]
        [SerializeField]
        private bool isPatrol = true;

        /// <summary>
        /// Compared with a squared distance, so the default 5 triggers a push within about 2.24
        /// units and a death blast within about 3.16 units.
        /// </summary>
        [SerializeField]
        private float attackRange = 5f;

        /// <summary>
        /// Current charge speed: reset to 1.4 after a patrol turn, set to movementSpeed by
        /// StartMoveTotarget and cut by 30% per hit while charging.
        /// </summary>
        float currSpeed = 2f;

        /// <summary>
        /// Runs the base Start first so event subscriptions and anger-zone setup happen even when
        /// the enemy is hidden straight away.
        /// </summary>
        private void Start()
        {
            base.Start();

            // A non-patrolling enemy begins inactive and not alive, so it takes part only after
            // Activate is called.
            if (isPatrol)
                SetRandomStartPosition();
            else
            {
                isAlive = false;
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Detection only counts while searching, so re-entering the zone during a charge or a
        /// pause has no effect.
        /// </summary>
        protected void OnTriggerEnter2D(Collider2D collision)
        {
            if (statsSystem.IsDied)
                return;

            if (stateLogic == EnemyStateLogic.SearchTarget && collision.CompareTag("Player"))
            {
                stateLogic = EnemyStateLogic.AttackTarget;

                // The turn is forced so the flip cooldown cannot leave the enemy facing away when
                // the chase begins.
                LookAtTarget(playerController.transform.position, true);

                // The zone is enlarged while chasing so the player has to move further away to
                // escape; StopActivity restores defaultSizeAngerZone.
                colliderAngerZone.size *= multiplSizeAngerZone;

                ShowAttention();
            }
        }

        protected void OnTriggerExit2D(Collider2D collision)
        {
            // Leaving the zone only ends the chase if one is running.
            if (statsSystem.IsDied || stateLogic == EnemyStateLogic.SearchTarget)
                return;

            if (collision.CompareTag("Player"))
                StopActivity();
        }

        /// <summary>
        /// Attacks aim at the pivot itself, not one unit above it as in the base class.
        /// </summary>
        public override Vector3 GetPositionForAttack() => transform.position;
        #region EnemyCore

        /// <summary>
        /// Runs once per logic update, but only while charging; Stopped is used so this method does
        /// not start a second coroutine.
        /// </summary>
        protected override void UpdateLogicAction()
        {
            if (stateLogic != EnemyStateLogic.AttackTarget)
                return;

            // While the player has no control the wheel halts and waits; WaitRecivedControl
            // restores AttackTarget once control returns.
            if (playerController.PlayerHasNoControl())
            {
                SetMove(false);
                StopMoveXRigidbody();
                stateLogic = EnemyStateLogic.Stopped;
                StartCoroutine(WaitRecivedControl());
                return;
            }

            Vector3 target = playerController.transform.position;
            LookAtTarget(target);

            // The squared distance is compared with attackRange as it stands: with the default 5
            // the push begins when the player is closer than about 2.24 units.
            if ((target - transform.position).sqrMagnitude < attackRange)
            {
                stateLogic = EnemyStateLogic.Stopped;
                SetMove(false);
                StartCoroutine(PushPlayer());
            }
        }

        /// <summary>
        /// Physics step: movement happens only while isMove is true, so paused states such as
        /// Stopped or a stun leave the velocity as it was last set.
        /// </summary>
        public override void UpdatePhisic()
        {
            if (isMove)
            {
                switch (stateLogic)
                {
                    case EnemyStateLogic.SearchTarget:
                        {
                            if (isPatrol)
                            {
                                // At a patrol limit the turn is forced, ignoring the flip
                                // cooldown, so the enemy never walks past holdLimits.
                                if (IsLimitPosition())
                                    Flip(true);
                                else
                                    Move(0.5f);
                            }
                            break;
                        }
                    case EnemyStateLogic.AttackTarget:
                        {
                            Move();
                            break;
                        }
                };
            }
        }

        /// <summary>
        /// With isAgression the enemy reacts as if hit, so it charges right away instead of
        /// patrolling.
        /// </summary>
        public override void Activate(bool isAgression = false)
        {
            base.Activate(isAgression);

            colliderInTheFeet.enabled = true;

            wheelSprite.enabled = true;
            gunSprite.enabled = true;

            smokeRun.Play();
            energyWheel.Play(true);
            lighting.Play();

            if (isAgression)
                TakeDamage();
        }

        #endregion

        #region EnemyGroundCore
        /// <summary>
        /// Horizontal speed comes from currSpeed instead of movementSpeed, and the ground handler
        /// adjusts it for the surface before it is applied.
        /// </summary>
        protected override void Move(float multiplierSpeed = 1)
        {
            float newVelocity = (rendererHandler.IsRotatedRight ? currSpeed : -currSpeed) * multiplierSpeed;

            rigidbody2D.velocity = new Vector2(groundHandler.GetMovementSpeedOnGround(newVelocity, rendererHandler.IsRotatedRight), rigidbody2D.velocity.y);

            // Accelerates by 3 units per second of frame time; from 1.4, about 0.2 s of calls
            // reaches 2.0. The last step can overshoot movementSpeed slightly.
            if (currSpeed < movementSpeed)
                currSpeed += Time.deltaTime * 3f;
        }

        /// <summary>
        /// Replaces the base flip: it uses a 4 s cooldown and toggles IsRotatedRight directly
        /// instead of calling FlipFaceRotate.
        /// </summary>
        protected override void Flip(bool isFlipInAnyCase = false)
        {
            if (!isCanFlip && !isFlipInAnyCase)
                return;

            isCanFlip = false;
            // No CancelInvoke here, so an older pending SetCanFlip can re-enable flipping before
            // the 4 s are up.
            Invoke(nameof(SetCanFlip), 4f);

            rendererHandler.IsRotatedRight = !rendererHandler.IsRotatedRight;
            animator.SetBool("facingRight", rendererHandler.IsRotatedRight);

            // When turning during a charge, the enemy revs up again for 2 s. A patrol turn instead
            // stops it for 1 s and restarts it slowly at 1.4.
            if (stateLogic == EnemyStateLogic.AttackTarget)
            {
                StartMoveTotarget(2);
            }
            else
            {
                SetMove(false);

                Invoke(nameof(FreeMovement), 1f);

                currSpeed = 1.4f;

                StopMoveXRigidbody();
            }

            // The smoke emitter is rotated 180° about X when facing right, so the particles trail
            // behind the wheel.
            if (rendererHandler.IsRotatedRight)
                smokeRun.transform.eulerAngles = new Vector3(180f, smokeRun.transform.eulerAngles.y, 0f);
            else
                smokeRun.transform.eulerAngles = new Vector3(0f, smokeRun.transform.eulerAngles.y, 0f);
        }

        /// <summary>
        /// Ending a chase returns to patrol and shrinks the anger zone back to the size captured in
        /// the base class.
        /// </summary>
        protected override void StopActivity()
        {
            stateLogic = EnemyStateLogic.SearchTarget;
            colliderAngerZone.size = defaultSizeAngerZone;

            HideAttention();
        }

        /// <summary>
        /// The base handler runs first for the flash or loot drop. A killing hit, or one without an
        /// effect or attack type, does not change behaviour.
        /// </summary>
        protected override void OnTakeDamage(StatsSystem.DamageEventHandler damageEventHandler)
        {
            base.OnTakeDamage(damageEventHandler);

            if (damageEventHandler.isLatestDamageTaken)
                return;

            if (damageEventHandler.effect == null || damageEventHandler.effect.AttackType == AttackType.None)
                return;

            TakeDamage();
        }

        /// <summary>
        /// Visual shutdown and a contact blast come before base.OnDied, which sets the state to
        /// Deactivated and disables the component.
        /// </summary>
        protected override void OnDied(StatsSystem statsSystem)
        {
            wheelSprite.enabled = false;
            gunSprite.enabled = false;

            // Stops a pending FreeMovement from making a dead enemy move again.
            CancelInvoke(nameof(FreeMovement));

            IsGrounded = true;
            smokeRun.Stop();
            energyWheel.Stop(true);

            // Death blast: squared distance under attackRange * 2, which is 10 with the default,
            // so roughly 3.16 units.
            if ((playerController.transform.position - transform.position).sqrMagnitude < attackRange * 2f)
                playerController.statsPlayer.TakeDamage(damage, null);

            lighting.Stop();

            base.OnDied(statsSystem);
        }

        /// <summary>
        /// The isEnabled argument is ignored; this always switches to the death animation.
        /// </summary>
        public override void SetNoShadowAnimation(bool isEnabled)
        {
            SetDieAnimation(true);
        }

        public override void SetDieAnimation(bool isDie)
        {
            animator.SetBool("IsDie", isDie);
        }
        #endregion


        /// <summary>
        /// Wind-up before a charge: the enemy stops, plays the turbo animation with full speed
        /// already set, and starts moving when FreeMovement runs after the delay.
        /// </summary>
        void StartMoveTotarget(float delay)
        {
            if (!statsSystem.IsDied)
            {
                SetMove(false);

                IsGrounded = false;
                smokeRun.Play();

                StopMoveXRigidbody();

                animator.SetTrigger("TurboStartTrigg");
                currSpeed = movementSpeed;

                // Cancelling first means only the latest wind-up's delay decides when movement
                // resumes.
                CancelInvoke(nameof(FreeMovement));
                Invoke(nameof(FreeMovement), delay);
            }
        }

        /// <summary>
        /// Reaction to a non-fatal hit. Charging slows it by 30% with a floor of 1, so 4 becomes
        /// 2.8 and 1.2 becomes 1. Searching starts a charge toward the player.
        /// </summary>
        void TakeDamage()
        {
            switch (stateLogic)
            {
                case EnemyStateLogic.AttackTarget:
                    currSpeed = Mathf.Max(1, currSpeed - currSpeed * 0.3f);
                    break;
                case EnemyStateLogic.SearchTarget:
                    stateLogic = EnemyStateLogic.AttackTarget;

                    Vector2 delta = playerController.transform.position - transform.position;

                    // If facing away, Flip turns it and, since the state is already AttackTarget,
                    // starts a 2 s wind-up. Otherwise the wind-up lasts 1.5 s. Flip does nothing
                    // while its cooldown runs.
                    if ((delta.x < 0 && rendererHandler.IsRotatedRight)
                    || (delta.x > 0 && !rendererHandler.IsRotatedRight))
                    {
                        Flip();
                    }
                    else
                        StartMoveTotarget(1.5f);

                    break;
            }
        }

        IEnumerator WaitRecivedControl()
        {
            // Checks the player's control every frame and resumes only if the enemy is still alive
            // after that.
            yield return new WaitWhile(playerController.PlayerHasNoControl);

            if (!statsSystem.IsDied)
            {
                stateLogic = EnemyStateLogic.AttackTarget;
                FreeMovement();
            }
        }

        /// <summary>
        /// Contact attack: damage the player, throw them in the facing direction, recoil backwards,
        /// then wind up another charge after about 1.8 s.
        /// </summary>
        IEnumerator PushPlayer()
        {
            if (statsSystem.IsDied)
                yield break;

            SetMove(false);

            smokeRun.Stop();

            playerController.statsPlayer.TakeDamage(damage, null);
            rigidbody2D.velocity = Vector2.zero;

            // The player is thrown 15 units sideways in the wheel's facing direction and 10 units
            // up.
            playerController.PushInDirection(new Vector2(15f * (rendererHandler.IsRotatedRight ? 1f : -1f), 10f), -1f);

            // The recoil is opposite to the facing direction and scaled by mass, so it is a fixed
            // velocity change of (6, 5).
            rigidbody2D.AddForce(new Vector2(6f * (rendererHandler.IsRotatedRight ? -1f : 1f), 5f) * rigidbody2D.mass, ForceMode2D.Impulse);

            explosionParticle.Play(true);

            AudioPlatformer.Instance.PlaySoundShortAtPoint(attackSound, AudioPlatformer.AudioGroups.Effect, gameObject, 1f);

            yield return new WaitForSeconds(0.8f);

            // Releases the player after 0.8 s; a further 1 s passes before the wheel charges
            // again.
            playerController.CancelStunning();

            yield return new WaitForSeconds(1f);

            // The state was set to Stopped during the push, so it has to be restored to
            // AttackTarget before the new charge can start.
            if (!statsSystem.IsDied)
            {
                stateLogic = EnemyStateLogic.AttackTarget;
                StartMoveTotarget(1.3f);
            }
        }

        /// <summary>
        /// Used as an Invoke target to resume movement after a delay.
        /// </summary>
        void FreeMovement() => SetMove(true);
    }
}
