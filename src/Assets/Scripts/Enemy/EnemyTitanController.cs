/*
 * Heavy ground enemy that fires single shots from two hands in turn, pushes the player away at
 * close range and, while chasing, toggles between firing and silent walking every 2 to 3 s.
 * Entering the anger zone while searching switches it to MoveToTarget; reaching a hold limit moves
 * it to AttackTarget, where it stands and fires, and leaving the limit returns it to the chase.
 * Shot timing lives in timeNextShot, which the IsAttacking setter and the animator state callback
 * both push back. PushPlayer runs as a coroutine that idles the titan, stuns and launches the
 * player, then resumes the chase.
 */
using Platformer.Attack;
using System.Collections;
using UnityEngine;

namespace Platformer.Enemy
{
    [RequireComponent(typeof(StatsSystem))]
    public class EnemyTitanController : EnemyGroundCore, Animations.IAnimatorStateHanler
    {
        [SerializeField, Header("Attack logic")]
        private ShotsController spawnHand1;
        [SerializeField]
        private ShotsController spawnHand2;
        [SerializeField]
        private AudioClip startAttackAudio;
        [SerializeField]
        private AudioClip stopAttackAudio;
        [SerializeField]
        private ParticleSystem fireParticle;

        /// <summary>
        /// Earliest time for the next shot; pushed back by the IsAttacking setter and by
        /// OnAnimatorStateEnter as well as by each shot.
        /// </summary>
        private float timeNextShot;
        /// <summary>
        /// Push cooldown, set 3 s ahead at the start of each push.
        /// </summary>
        private float timeNextPush;
        /// <summary>
        /// Time at which MoveToTarget next toggles IsAttacking.
        /// </summary>
        private float timeNextSwitchState;
        private bool isAttacking;
        /// <summary>
        /// Push distance in units until Start squares it: 4.5 becomes 20.25, which is then compared
        /// with squared distances so no square root is needed.
        /// </summary>
        private float pushRange = 4.5f;
        /// <summary>
        /// Which hand fires next; flipped after every shot.
        /// </summary>
        private bool toggleWeapon = true;

        private readonly int idIsAttack = Animator.StringToHash("isAttackBool");
        private readonly int idAngleAttack = Animator.StringToHash("angle");

        #region override

        private void Start()
        {
            base.Start();
            spawnHand1.InitBullets(damage);
            spawnHand2.InitBullets(damage);
            // Squaring in place means Start has to run only once; a second call would square the
            // value again.
            pushRange *= pushRange;
            // IsGrounded is set directly here.
            IsGrounded = true;
            SetRandomStartPosition();
            // A random 0 to 3 s delay keeps titans started together from playing their fire
            // particles in sync.
            Invoke(nameof(ActivateFireParticle), UnityEngine.Random.Range(0f, 3f));
        }

        protected void OnTriggerEnter2D(Collider2D collision)
        {
            if (statsSystem.IsDied)
            {
                return;
            }

            // Only a searching titan reacts, so the zone is enlarged once per chase; later entries
            // find it in another state.
            if (stateLogic == EnemyStateLogic.SearchTarget)
            {
                if (collision.CompareTag("Player"))
                {
                    stateLogic = EnemyStateLogic.MoveToTarget;
                    SetMoveAnimation(true);
                    colliderAngerZone.size *= multiplSizeAngerZone;
                    ShowAttention();
                }
            }
        }

        protected void OnTriggerExit2D(Collider2D collision)
        {
            if (statsSystem.IsDied)
            {
                return;
            }

            // Any player exit calls StopActivity, which acts only in MoveToTarget or AttackTarget.
            if (collision.CompareTag("Player"))
            {
                StopActivity();
            }
        }

        protected override void UpdateLogicAction()
        {
            switch (stateLogic)
            {
                case EnemyStateLogic.SearchTarget:
                    //Если Достигли ограничений позиций
                    if (IsLimitPosition())
                    {
                        Flip(true);
                    }
                    break;

                case EnemyStateLogic.MoveToTarget:
                    // While the player has no control the titan lowers its attack animation and
                    // pauses moving without leaving the state; isPauseMove records that walking
                    // must resume.
                    if (playerController.PlayerHasNoControl())
                    {
                        if (IsAttacking)
                        {
                            animator.SetBool(idIsAttack, false);
                        }
                        if (isMove)
                        {
                            //Если двигаемся - приостановить движение
                            isPauseMove = true;
                            SetMove(false, true, false);
                        }
                        return;
                    }

                    // The first frame after control returns restarts the walk animation.
                    if (isPauseMove)
                    {
                        isPauseMove = false;
                        SetMoveAnimation(true);
                    }

                    if (IsPlayerOnDifferentPlane())
                    {
                        StopActivity();
                        return;
                    }

                    // At a hold limit it stops walking, turns firing on and continues from
                    // AttackTarget.
                    if (IsLimitPosition())
                    {
                        SetMove(false, true, false);
                        IsAttacking = true;
                        stateLogic = EnemyStateLogic.AttackTarget;
                        return;
                    }

                    // Every 2 to 3 s IsAttacking toggles, so the chase alternates between firing
                    // and silent walking.
                    if (timeNextSwitchState < Time.time)
                    {
                        SwitchStateAttack();
                    }

                    LookAtTarget(playerController.transform.position);

                    if (timeNextPush < Time.time)
                    {
                        // Squared comparison: at 4 units, 16 is below 20.25 and a push starts; at
                        // 5 units, 25 is not.
                        if ((transform.position - playerController.transform.position).sqrMagnitude < pushRange)
                        {
                            StartCoroutine(PushPlayer());
                            // Returning skips firing this frame; the push coroutine takes over.
                            return;
                        }
                    }
                    if (IsAttacking)
                    {
                        Attack();
                    }
                    break;

                case EnemyStateLogic.AttackTarget:
                    StopMoveXRigidbody();
                    if (playerController.PlayerHasNoControl())
                    {
                        animator.SetBool(idIsAttack, false);
                        return;
                    }

                    // Standing at the limit it stays in AttackTarget; once off the limit it
                    // returns to walking in MoveToTarget.
                    if (IsLimitPosition())
                    {
                        // The other-plane check runs here only while at the limit.
                        if (IsPlayerOnDifferentPlane())
                        {
                            StopActivity();
                            return;
                        }
                    }
                    else
                    {
                        SetMoveAnimation(true);
                        stateLogic = EnemyStateLogic.MoveToTarget;
                    }

                    LookAtTarget(playerController.transform.position);

                    if (timeNextPush < Time.time)
                    {
                        if ((transform.position - playerController.transform.position).sqrMagnitude < pushRange)
                        {
                            StartCoroutine(PushPlayer());
                            return;
                        }
                    }
                    // Fires every eligible frame whatever IsAttacking holds.
                    Attack();
                    break;
            }
        }

        /// <summary>
        /// Movement happens whether or not the titan is grounded, and a barrier turns it round into
        /// SearchTarget while Move still runs this step.
        /// </summary>
        public override void UpdatePhisic()
        {
            //Если двигаться необходимо
            if (isMove)
            {
                //Если необходимо перепрыгивать препятствия
                if (IsNecessaryOverrideTheBarrier())
                {
                    Flip(false);
                    stateLogic = EnemyStateLogic.SearchTarget;
                }

                Move();
            }
        }

        public override void Activate(bool isAgression = false)
        {
            base.Activate(isAgression);

            // An aggressive activation starts the chase only if base.Activate left the titan
            // searching.
            if (isAgression && stateLogic == EnemyStateLogic.SearchTarget)
            {
                stateLogic = EnemyStateLogic.MoveToTarget;

                // When there is no current player the facing is left as it is.
                if (PlayerController.CurrentPlayer)
                {
                    LookAtTarget(PlayerController.CurrentPlayer.transform.position, true);
                }
                SetMoveAnimation(true);
            }
        }

        private bool IsAttacking
        {
            get
            {
                return isAttacking;
            }
            set
            {
                isAttacking = value;
                // Every change of IsAttacking, including turning it off, delays the next shot by
                // 0.3029 s.
                timeNextShot = Time.time + 0.3029f;
                animator.SetBool(idIsAttack, value);
            }
        }

        #endregion override

        #region private

        private void Attack()
        {
            if (timeNextShot < Time.time)
            {
                Vector3 aimDirection = playerController.transform.position - transform.position;
                // Unsigned angle from up, 0 to 180, not clamped; with the 75 offset a level target
                // at 90 fires at 15.
                float angle = Vector2.Angle(aimDirection, Vector2.up);
                animator.SetFloat(idAngleAttack, angle);

                if (toggleWeapon)
                {
                    spawnHand1.ActivateSingle(angle - 75f, rendererHandler.IsRotatedRight);
                    // Hand one waits 0.6059 s before the next shot and hand two 0.9088 s, so a
                    // full two-hand cycle takes about 1.51 s.
                    timeNextShot = Time.time + 0.6059f;
                }
                else
                {
                    spawnHand2.ActivateSingle(angle - 75f, rendererHandler.IsRotatedRight);
                    timeNextShot = Time.time + 0.9088f;
                }

                toggleWeapon = !toggleWeapon;
            }
        }

        private void SwitchStateAttack()
        {
            IsAttacking = !IsAttacking;
            // Each toggle picks a fresh random 2 to 3 s interval and plays the start or stop sound
            // for the new value.
            timeNextSwitchState = Time.time + UnityEngine.Random.Range(2f, 3f);
            if (IsAttacking)
            {
                AudioPlatformer.Instance.PlaySoundShortAtPoint(startAttackAudio, AudioPlatformer.AudioGroups.Effect, gameObject, 0.7f);
            }
            else
            {
                AudioPlatformer.Instance.PlaySoundShortAtPoint(stopAttackAudio, AudioPlatformer.AudioGroups.Effect, gameObject, 0.7f);
            }
        }

        private void ActivateFireParticle()
        {
            fireParticle.Play(true);
        }

        /// <summary>
        /// Отталкивает и помешает игрока в стан
        /// </summary>
        private IEnumerator PushPlayer()
        {
            // Any pending invoke of InitCanNotWalk is cancelled before the push sequence begins.
            CancelInvoke(nameof(InitCanNotWalk));

            // The push sequence lasts 0.2 + 0.3 + 0.85 = 1.35 s, so the 3 s cooldown leaves about
            // 1.65 s after it ends before another push.
            timeNextPush = Time.time + 3;
            animator.SetTrigger("PushTrig");
            // ждём момента удара анимации
            stateLogic = EnemyStateLogic.Idle;
            // Idle matches no case in UpdateLogicAction, so the titan does nothing else until this
            // coroutine restores MoveToTarget.
            SetMove(false, true, false);
            yield return new WaitForSeconds(0.2f);

            // Death is checked after every wait; once the player is stunned, a death also cancels
            // that stun so it does not stay in place.
            if (statsSystem.IsDied)
            {
                yield break;
            }

            playerController.SetStunned(false);
            yield return new WaitForSeconds(0.3f);

            if (statsSystem.IsDied)
            {
                playerController.CancelStunning();
                yield break;
            }

            //нужно это, чтобы если игрок двигался в одну сторону и был оттолкнут в другую
            //отлетел он в верном направлении
            LookAtTarget(playerController.transform.position, true);
            // Launch velocity is 15 horizontally toward the side the titan now faces and 10
            // upward.
            playerController.PushInDirection(new Vector2(rendererHandler.IsRotatedRight ? 15f : -15f, 10f));
            playerController.playerSounds.PlayTakeDamage();

            yield return new WaitForSeconds(0.85f);
            playerController.CancelStunning();

            if (statsSystem.IsDied)
            {
                yield break;
            }

            // The chase resumes only if the titan is still alive.
            stateLogic = EnemyStateLogic.MoveToTarget;
            SetMoveAnimation(true);
        }

        #endregion private

        #region AdPlatformer

        protected override void OnTakeDamage(StatsSystem.DamageEventHandler damageEventHandler)
        {
            base.OnTakeDamage(damageEventHandler);

            if (!damageEventHandler.isLatestDamageTaken)
            {
                // Damage while searching switches the state to MoveToTarget without enlarging the
                // zone or showing attention.
                if (stateLogic == EnemyStateLogic.SearchTarget)
                {
                    stateLogic = EnemyStateLogic.MoveToTarget;
                }
            }
        }

        protected override void OnDied(StatsSystem statsSystem)
        {
            fireParticle.Stop();
            base.OnDied(statsSystem);
        }

        #endregion AdPlatformer

        public override void SetStunned(bool changeIsKinematic = true)
        {
            base.SetStunned(changeIsKinematic);

            // The attack animation is lowered during the stun; CancelStunning raises it again if
            // IsAttacking is still set.
            if (IsAttacking)
            {
                animator.SetBool(idIsAttack, false);
            }
        }

        public override void CancelStunning()
        {
            if (IsStunned)
            {
                IsStunned = false;
                // A scheduled CancelStunning is cancelled so a timed release does not run again
                // after this one.
                CancelInvoke(nameof(CancelStunning));
                animator.SetBool("IsStunned", false);
                if (stunnedEffect.activeSelf)
                {
                    stunnedEffect.SetActive(false);
                }
                // Walking paused during the stun resumes here unless the titan is dead.
                if (isPauseMove && !statsSystem.IsDied)
                {
                    isPauseMove = false;
                    SetMoveAnimation(true);
                }
                if (IsAttacking)
                {
                    animator.SetBool(idIsAttack, true);
                }
            }
        }

        protected override void StopActivity()
        {
            if (stateLogic == EnemyStateLogic.MoveToTarget || stateLogic == EnemyStateLogic.AttackTarget)
            {
                stateLogic = EnemyStateLogic.SearchTarget;
                // While stunned, the pause flag is cleared instead of starting the walk animation.
                if (IsStunned)
                {
                    isPauseMove = false;
                }
                else
                {
                    SetMoveAnimation(true);
                }

                // Turning firing off through the setter also resets timeNextShot and the attack
                // animation flag.
                IsAttacking = false;
                colliderAngerZone.size = defaultSizeAngerZone;
                HideAttention();
            }
        }

        public void OnAnimatorStateEnter(AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Each animator state entry reported here re-enables movement and, while attacking,
            // delays the next shot by 0.3029 s.
            SetMove(true, false, false);
            if (IsAttacking)
            {
                timeNextShot = Time.time + 0.3029f;
            }
        }
        public void OnAnimatorStateExit(AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
