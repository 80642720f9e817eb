/*
 * Ground soldier enemy run by a state machine over SearchTarget, Stopped, MoveToTarget and
 * AttackTarget, firing through a ShotsController. Meeting the player in the anger zone while
 * searching enlarges the zone, halts it with an attention cue and starts the attack 2 s later
 * through an invoke; taking damage while searching makes it run at the player instead. While
 * attacking it fires default shots at a clamped angle, and while running it may fire single shots,
 * each followed by a half-second halt before it runs again. StopActivity steps the state back one
 * level, and OnDied cancels pending invokes before the base death handling.
 */
using Platformer.Attack;
using UnityEngine;

namespace Platformer.Enemy
{
    [RequireComponent(typeof(ShotsController))]
    public class EnemySoldierController : EnemyGroundCore
    {
        [Space(5)]
        [SerializeField]
        private AudioClip runningClip;
        [SerializeField]
        private AudioClip attentionAudio;
        [SerializeField]
        private bool allowAttackWhileRunning;
        [SerializeField]
        private ParticleSystem disableParticleOnDie;

        private ShotsController shotsController;

        /// <summary>
        /// Earliest Time.time for the next shot, shared by both firing paths, so a shot from either
        /// one delays the other.
        /// </summary>
        private float timeNextAttack;
        /// <summary>
        /// Base speed captured in Start; SetRunning always scales from this value, never from the
        /// current speed.
        /// </summary>
        private float defaultMovement;

        /// <summary>
        /// Animator parameter names are hashed once per class so each animator call avoids a string
        /// lookup.
        /// </summary>
        private static readonly int idIsAttack = Animator.StringToHash("IsAttack");
        private static readonly int idAngleAttack = Animator.StringToHash("angle");
        private static readonly int idAttentionBool = Animator.StringToHash("AttentionBool");

        #region override

        private void Awake()
        {
            shotsController = GetComponent<ShotsController>();
            base.Awake();
        }

        private void Start()
        {
            base.Start();
            // Bullets are initialized with the damage value once base.Start has run.
            shotsController.InitBullets(damage);
            defaultMovement = movementSpeed;
            SetRandomStartPosition();
        }

        protected void OnTriggerEnter2D(Collider2D collision)
        {
            if (statsSystem.IsDied)
            {
                return;
            }

            // Only searching or moving states react; in Stopped or AttackTarget further entries
            // are ignored, so the 2 s attention delay is not restarted.
            if (stateLogic == EnemyStateLogic.SearchTarget || stateLogic == EnemyStateLogic.MoveToTarget)
            {
                if (collision.CompareTag("Player"))
                {
                    AgressionEnable();
                }
            }
        }

        protected void OnTriggerExit2D(Collider2D collision)
        {
            if (statsSystem.IsDied || !IsGrounded)
            {
                return;
            }

            //Лишняя проверка, но даст не вытаскивать игрока из радиуса атаки, если он был полностью в коллайдере
            if (colliderAngerZone.size != defaultSizeAngerZone && collision.CompareTag("Player"))
            {
                // The zone size differs from its default only after AgressionEnable enlarged it,
                // so leaving a zone that was never enlarged does nothing.
                StopActivity();
            }
        }

        protected override void UpdateLogicAction()
        {
            switch (stateLogic)
            {
                case EnemyStateLogic.SearchTarget:
                    // Turns around at a hold limit, or when timeForNextFlip has passed, and
                    // refreshes that timer.
                    if (IsLimitPosition() || timeForNextFlip < Time.time)
                    {
                        //Флип 
                        Flip(true);
                        RefreshTimeChangeDirection();
                    }
                    break;

                case EnemyStateLogic.AttackTarget:
                    StopMoveXRigidbody();
                    // While the player has no control the soldier stands still but stays in
                    // AttackTarget.
                    if (playerController.PlayerHasNoControl())
                    {
                        rigidbody2D.velocity = Vector2.zero;
                        return;
                    }

                    // A player on another plane sends it straight back to searching and walking
                    // instead of firing.
                    if (IsPlayerOnDifferentPlane())
                    {
                        Flip(false);
                        StopAttack();
                        SetRunning(false);
                        stateLogic = EnemyStateLogic.SearchTarget;
                        SetMove(true, false, false);
                        animator.SetBool(idAttentionBool, false);
                    }
                    else
                    {
                        Attack();
                    }
                    break;

                case EnemyStateLogic.MoveToTarget:
                    if (IsPlayerOnDifferentPlane())
                    {
                        // On another plane it only halts its velocity and stays in MoveToTarget.
                        rigidbody2D.velocity = Vector2.zero;
                    }
                    else if (holdPosition && IsLimitPosition())
                    {
                        Flip(false);
                        RefreshTimeChangeDirection();
                        SetRunning(false);
                        stateLogic = EnemyStateLogic.SearchTarget;
                    }
                    else if (playerController.PlayerHasNoControl())
                    {
                        Flip(false);
                        StopActivity();
                    }
                    else
                    {
                        LookAtTarget(playerController.transform.position);
                        // Single shots are fired only while grounded and when
                        // allowAttackWhileRunning is set.
                        if (IsGrounded && allowAttackWhileRunning)
                        {
                            AttackSingle();
                        }
                    }
                    break;
            }
        }

        public override void UpdatePhisic()
        {
            // Если двигаться необходимо и если стоим на земле
            if (isMove && IsGrounded)
            {
                //Если нужно перепрыгивать препятствия, то игнорируем нашу попытку перезаписи кординат
                if (IsNecessaryOverrideTheBarrier())
                {
                    return;
                }

                Move();
            }
        }

        protected override void StopActivity()
        {
            // Each state steps back one level: AttackTarget to a running MoveToTarget,
            // MoveToTarget to a walking SearchTarget, and Stopped to SearchTarget with its pending
            // StartAttack cancelled.
            switch (stateLogic)
            {
                case EnemyStateLogic.AttackTarget:
                    StopAttack();
                    stateLogic = EnemyStateLogic.MoveToTarget;
                    SetRunning(true);
                    break;

                case EnemyStateLogic.MoveToTarget:
                    stateLogic = EnemyStateLogic.SearchTarget;
                    CancelInvoke(nameof(StopAttackAndRun));
                    StopAttack();
                    SetRunning(false);
                    break;

                case EnemyStateLogic.Stopped:
                    CancelInvoke(nameof(StartAttack));
                    stateLogic = EnemyStateLogic.SearchTarget;
                    SetMove(true, false, false);
                    break;

                default:
                    // Any other state returns here, before the anger zone and attention cue are
                    // reset.
                    return;
            }

            colliderAngerZone.size = defaultSizeAngerZone;
            HideAttention();
            animator.SetBool(idAttentionBool, false);
        }

        #endregion override

        #region public

        public override void SetStunned(bool changeIsKinematic = true)
        {
            // Nothing happens when already stunned or dead; otherwise default fire is cut off
            // along with the stun.
            if (IsStunned || statsSystem.IsDied)
            {
                return;
            }

            base.SetStunned(changeIsKinematic);
            shotsController.DeactivateDefault();
        }

        public override void Activate(bool isAgression = false)
        {
            base.Activate(isAgression);

            if (disableParticleOnDie)
            {
                disableParticleOnDie.Play();
            }

            // AgressionEnable acts only if base.Activate leaves the soldier in SearchTarget or
            // MoveToTarget.
            if (isAgression)
            {
                AgressionEnable();
            }
        }

        protected override void ToggleEffectsOnJump(bool isGrounded)
        {
            if (!isGrounded)
            {
                // The jump trigger fires only on leaving the ground; landing changes nothing here.
                animator.SetTrigger("JumpTrigg");
            }
        }

        #endregion public

        #region private

        private void Attack()
        {
            // The next default shot waits GetDuration seconds after this one.
            if (timeNextAttack < Time.time)
            {
                LookAtTarget(playerController.transform.position, true);
                float angle = GetAngleAttack();
                animator.SetFloat(idAngleAttack, angle);
                // The animator gets an angle from 45 to 135 measured from up; the shot gets it
                // minus 90, so a level target at 90 fires at 0.
                shotsController.ActivateDefault(angle - 90, rendererHandler.IsRotatedRight);
                timeNextAttack = Time.time + shotsController.GetDuration();
            }
        }

        private void AttackSingle()
        {
            if (timeNextAttack < Time.time)
            {
                SetRunning(false);
                animator.SetBool(idIsAttack, true);
                animator.SetBool(idAttentionBool, false);
                SetMove(false, false, false);
                StopMoveXRigidbody();

                float angle = GetAngleAttack();

                animator.SetFloat(idAngleAttack, angle);
                shotsController.ActivateSingle(angle - 90, rendererHandler.IsRotatedRight);
                // A fixed 1.5 s cooldown, with StopAttackAndRun after 0.5 s, so each single shot
                // briefly halts the chase before running resumes.
                timeNextAttack = Time.time + 1.5f;
                Invoke(nameof(StopAttackAndRun), 0.5f);
            }
        }

        private float GetAngleAttack()
        {
            // Vector2.Angle is unsigned, 0 to 180 from up, so it gives height but not side; the
            // side is passed separately as IsRotatedRight. A player straight above gives 0,
            // clamped to 45.
            float angle = Vector2.Angle(playerController.transform.position - transform.position, Vector2.up);
            if (angle >= 135)
            {
                angle = 135;
            }
            else if (angle <= 45)
            {
                angle = 45;
            }

            return angle;
        }

        private void StartAttack()
        {
            // Reached by the invoke 2 s after AgressionEnable, or directly on damage while Stopped
            // or on meeting the player while moving.
            stateLogic = EnemyStateLogic.AttackTarget;
            SetMove(false, false, false);
            animator.SetBool(idIsAttack, true);
            animator.SetBool(idAttentionBool, false);
            StopMoveXRigidbody();
        }

        private void StopAttack()
        {
            SetMove(true, false, false);
            // Cancelling keeps a pending delayed StartAttack from re-entering attack after a stop.
            CancelInvoke(nameof(StartAttack));
            shotsController.DeactivateDefault();
            animator.SetBool(idIsAttack, false);
        }

        private void StopAttackAndRun()
        {
            StopAttack();
            SetRunning(true);
        }

        private void SetRunning(bool isRunning)
        {
            if (isRunning)
            {
                runningAudioSourc.clip = runningClip;
                // Running moves at 2.6 times the base speed: a base of 3 gives 7.8.
                movementSpeed = defaultMovement * 2.6f;
            }
            else
            {
                runningAudioSourc.clip = walkingClip;
                movementSpeed = defaultMovement;
            }

            animator.SetBool("IsFastRunBool", isRunning);
        }

        /// <summary>
        /// Включает состояние агрессии
        /// </summary>
        private void AgressionEnable()
        {
            // Only SearchTarget and MoveToTarget respond; in Stopped or AttackTarget a repeated
            // call is ignored.
            switch (stateLogic)
            {
                case EnemyStateLogic.SearchTarget:
                    //Увеличиваем зону детекта врага
                    colliderAngerZone.size *= multiplSizeAngerZone;

                    // Stopped holds the soldier in place for the 2 s before StartAttack is
                    // invoked.
                    stateLogic = EnemyStateLogic.Stopped;
                    LookAtTarget(PlayerController.CurrentPlayer.transform.position, true);
                    animator.SetBool(idAttentionBool, true);
                    SetMove(false, false, false);
                    StopMoveXRigidbody();
                    AudioPlatformer.Instance.PlaySoundShortAtPoint(attentionAudio, AudioPlatformer.AudioGroups.Effect, gameObject);
                    ShowAttention();
                    Invoke(nameof(StartAttack), 2);
                    break;

                case EnemyStateLogic.MoveToTarget:
                    // Cancelling the pending StopAttackAndRun keeps a single shot's delayed
                    // restart from switching the new attack back to running.
                    CancelInvoke(nameof(StopAttackAndRun));
                    StartAttack();
                    SetRunning(false);
                    break;
            }
        }

        #endregion private

        #region AdPlatformer

        protected override void OnTakeDamage(StatsSystem.DamageEventHandler damageEventHandler)
        {
            base.OnTakeDamage(damageEventHandler);

            // Only damage events whose isLatestDamageTaken is false change the state.
            if (!damageEventHandler.isLatestDamageTaken)
            {
                switch (stateLogic)
                {
                    case EnemyStateLogic.SearchTarget:
                        stateLogic = EnemyStateLogic.MoveToTarget;
                        SetRunning(true);
                        SetMove(true, false, false);
                        isCanFlip = true;
                        break;

                    // A Stopped soldier drops the 2 s wait and attacks at once.
                    case EnemyStateLogic.Stopped:
                        CancelInvoke(nameof(StartAttack));
                        StartAttack();
                        isCanFlip = true;
                        break;
                }
            }
        }

        protected override void OnDied(StatsSystem statsSystem)
        {
            // Both pending invokes are cancelled so neither restarts movement or attack after
            // death.
            CancelInvoke(nameof(StopAttackAndRun));
            CancelInvoke(nameof(StartAttack));
            if (disableParticleOnDie)
            {
                disableParticleOnDie.Stop();
            }
            shotsController.DeactivateDefault();
            animator.SetBool(idIsAttack, false);

            base.OnDied(statsSystem);
        }

        #endregion AdPlatformer
    }
}
