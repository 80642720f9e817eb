/*
 * Shared base for enemies that walk on the ground. Awake caches components and Start wires the
 * StatsSystem death, damage and damage-permission callbacks. The update system calls UpdateLogic
 * and RendererUpdate; UpdateLogic passes living enemies to the subclass's UpdateLogicAction.
 * SetMove switches movement, its run animation and its walking sound together, and isPauseMove
 * keeps a stun from losing movement that should resume. Leaving the screen disables the enemy
 * after a 1 s grace period and coming back re-enables it. Activate brings an enemy back after
 * death, and getting stuck is handled by jumps or turns. IsGrounded is shared with the
 * GroundCollisionEntity, which reports landing and leaving the ground through the IGroundWalker
 * callbacks.
 */
using System.Collections;
using UnityEngine;

namespace Platformer.Enemy
{
    [RequireComponent(typeof(GroundCollisionEntity))]
    [RequireComponent(typeof(StatsSystem))]
    [RequireComponent(typeof(AudioSource))]
    [RequireComponent(typeof(Rigidbody2D))]
    public abstract class EnemyGroundCore : EnemyCore, IGroundWalker
    {
        /// <summary>
        /// When set, SetRandomStartPosition places the enemy at a random x inside holdLimits.
        /// Activate clears it when it wakes an enemy that was not deactivated.
        /// </summary>
        [SerializeField]
        protected bool isRandomizeStartPosition = true;

        [Header("Movable")]
        public ConstraintCoord holdLimits;

        /// <summary>
        /// When set, the enemy turns back instead of jumping forward, both when stuck and when it
        /// leaves the ground.
        /// </summary>
        [SerializeField]
        protected bool holdPosition;

        [SerializeField]
        protected AudioClip walkingClip;

        [SerializeField]
        protected CircleCollider2D colliderInTheFeet;

        [Space(5)]
        [SerializeField]
        protected LootController.DropHandler dropOnDie;

        protected Transform bodyTransform;

        protected PlayerController playerController;

        /// <summary>
        /// Set by RefreshTimeChangeDirection to a time 1 to 8 s ahead.
        /// </summary>
        protected float timeForNextFlip;

        protected AudioSource runningAudioSourc;

        protected IUpdateLogicHandler skeletonUpdater;

        protected GroundCollisionEntity groundHandler;

        protected bool isCanFlip = true;

        /// <summary>
        /// Remembers that movement was interrupted by a stun, so CancelStunning can restart it.
        /// </summary>
        protected bool isPauseMove;

        /// <summary>
        /// Whether the subclass's physics step should drive the enemy; changed only through
        /// SetMove.
        /// </summary>
        protected bool isMove;

        public bool IsGrounded { get => groundHandler.IsGrounded; protected set => groundHandler.IsGrounded = value; }

        /// <summary>
        /// Counts consecutive checks with zero velocity; see IsNecessaryOverrideTheBarrier.
        /// </summary>
        protected int delayForJump;

        protected abstract void StopActivity();

        protected abstract void UpdateLogicAction();


        /// <summary>
        /// The animator must already be assigned: the renderer handler and skeleton updater are
        /// read from the animator's object.
        /// </summary>
        protected void Awake()
        {
            rigidbody2D = GetComponent<Rigidbody2D>();
            statsSystem = GetComponent<StatsSystem>();
            runningAudioSourc = GetComponent<AudioSource>();
            groundHandler = GetComponent<GroundCollisionEntity>();
            groundHandler.SetGroundWalker(this);

            bodyTransform = animator.transform;
            rendererHandler = bodyTransform.GetComponent<IRendererHandler>();
            skeletonUpdater = bodyTransform.GetComponent<IUpdateLogicHandler>();

            // A disabled object at load is treated as not alive until Activate.
            isAlive = gameObject.activeSelf;

            // Captured before Start randomizes it, and restored by subclasses when a chase ends.
            defaultSizeAngerZone = colliderAngerZone.size;
        }
        protected void Start()
        {
            // The player is looked up in Start rather than Awake, so it must be registered by
            // then.
            playerController = PlayerController.CurrentPlayer;

            InitAudioComponent();

            statsSystem.OnDied += OnDied;
            statsSystem.OnTakeDamage += OnTakeDamage;
            statsSystem.OnPostDied += OnPostDied;
            statsSystem.IsPossibilityDamage = IsPossibilityDamage;

            // Random feet height between -0.2 and +0.3 so a group of enemies does not line up
            // exactly.
            if (colliderInTheFeet)
            {
                Vector2 offset = colliderInTheFeet.offset;
                offset.y += UnityEngine.Random.Range(-0.2f, 0.3f);
                colliderInTheFeet.offset = offset;
            }

            // Width changes by 2·rand and the centre by -rand, so the right edge stays put. For
            // example, rand = 0.5 adds 1 to the width and moves the centre 0.5 left.
            if (isRandomOffsetSizeAngerZone)
            {
                float rand = UnityEngine.Random.Range(-1f, 1f);
                defaultSizeAngerZone.x += rand * 2f;

                colliderAngerZone.size = defaultSizeAngerZone;

                Vector2 offset = colliderAngerZone.offset;
                offset.x -= rand;
                colliderAngerZone.offset = offset;
            }

            // Enemies that start in search mode start moving straight away.
            if (stateLogic == EnemyStateLogic.SearchTarget)
                SetMove(true, true);
        }

        /// <summary>
        /// The walking clip is only registered when one is assigned. Without one, SetMove still
        /// calls Play and Stop on the empty source.
        /// </summary>
        protected void InitAudioComponent()
        {
            if (walkingClip)
            {
                runningAudioSourc.clip = walkingClip;
                AudioPlatformer.Instance.RegistrAudioSource(runningAudioSourc, AudioPlatformer.AudioGroups.Effect, runningAudioSourc.volume, true);
            }
        }

        /// <summary>
        /// Half of the randomized placements also turn around. The turn is not forced, so it
        /// respects the flip cooldown.
        /// </summary>
        protected void SetRandomStartPosition()
        {
            if (isRandomizeStartPosition)
            {
                transform.position = new Vector2(holdLimits.GetRandom(), transform.position.y);

                if (UnityEngine.Random.value < 0.5f)
                    Flip();
            }
        }

        /// <summary>
        /// One unit above the pivot; used as the loot drop point and as the point other code aims
        /// at.
        /// </summary>
        public override Vector3 GetPositionForAttack() => transform.position + Vector3.up;

        /// <summary>
        /// Acts only when the value changes, so repeated calls do not restart the run animation or
        /// the sound.
        /// </summary>
        protected void SetMove(bool isMove, bool isSetAnimation = true, bool isPauseAction = false)
        {
            if (this.isMove != isMove)
            {
                this.isMove = isMove;

                if (isSetAnimation)
                    SetMoveAnimation(isMove);

                if (isMove)
                {
                    if (!runningAudioSourc.isPlaying)
                        runningAudioSourc.Play();

                    // Starting to move while stunned only marks isPauseMove, so CancelStunning
                    // will restart it later.
                    if (!isPauseAction && IsStunned)
                        isPauseMove = true;
                }
                else
                {
                    runningAudioSourc.Stop();

                    // SetStunned passes isPauseAction so stopping keeps isPauseMove; any other
                    // stop clears it.
                    if (!isPauseAction)
                        isPauseMove = false;
                }
            }
        }

        protected void SetMoveAnimation(bool isMove) => animator.SetBool("IsRunBool", isMove);

        /// <summary>
        /// Keeps the vertical velocity, so falls and jumps continue.
        /// </summary>
        protected void StopMoveXRigidbody()
        {
            if (rigidbody2D.velocity.x != 0)
                rigidbody2D.velocity = new Vector2(0f, rigidbody2D.velocity.y);
        }

        protected void RefreshTimeChangeDirection() => timeForNextFlip = Time.time + UnityEngine.Random.Range(1f, 8f);

        protected bool IsLimitPosition()
            => holdLimits.IsOutOfLimits(transform.position.x, rendererHandler.IsRotatedRight);

        /// <summary>
        /// More than 9.5 units of height difference counts as a different plane.
        /// </summary>
        protected bool IsPlayerOnDifferentPlane()
        {
            return Mathf.Abs(transform.position.y - playerController.transform.position.y) > 9.5f;
        }

        /// <summary>
        /// Turns toward the target's x only if the flip is allowed or forced. When the target is
        /// directly above or below (delta.x = 0), it never turns.
        /// </summary>
        protected void LookAtTarget(Vector3 target, bool InAnyCaseFlip = false)
        {
            if (isCanFlip || InAnyCaseFlip)
            {
                Vector2 delta = target - transform.position;

                if ((delta.x < 0 && rendererHandler.IsRotatedRight)
                    || (delta.x > 0 && !rendererHandler.IsRotatedRight))
                    Flip();
            }
        }

        /// <summary>
        /// The ground handler adjusts the requested speed for the surface and the facing direction;
        /// vertical velocity is kept.
        /// </summary>
        protected virtual void Move(float multiplierSpeed = 1)
        {
            float newVelocity = (rendererHandler.IsRotatedRight ? movementSpeed : -movementSpeed) * multiplierSpeed;

            rigidbody2D.velocity = new Vector2(groundHandler.GetMovementSpeedOnGround(newVelocity, rendererHandler.IsRotatedRight), rigidbody2D.velocity.y);
        }

        /// <summary>
        /// Default turn: 2 s cooldown, face flip through the renderer handler, and horizontal
        /// velocity stopped.
        /// </summary>
        protected virtual void Flip(bool isFlipInAnyCase = false)
        {
            if (isCanFlip || isFlipInAnyCase)
            {
                isCanFlip = false;
                // Cancelling first makes the cooldown always count from the latest flip.
                CancelInvoke(nameof(SetCanFlip));
                Invoke(nameof(SetCanFlip), 2f);

                rendererHandler.FlipFaceRotate();
                StopMoveXRigidbody();
            }
        }

        protected void SetCanFlip()
        {
            isCanFlip = true;
        }

        /// <summary>
        /// Handed to StatsSystem as its damage check: a disabled enemy, whether dead or off-screen,
        /// cannot be damaged.
        /// </summary>
        public virtual bool IsPossibilityDamage(Platformer.Attack.IUniqueAttack weaponEffect)
        {
            return enabled;
        }

        /// <summary>
        /// A killing hit with an effect plays the enemy-death sound and drops loot; a killing hit
        /// without an effect does neither. Non-fatal hits only flash.
        /// </summary>
        protected virtual void OnTakeDamage(StatsSystem.DamageEventHandler damageEventHandler)
        {
            if (damageEventHandler.isLatestDamageTaken)
            {
                if (damageEventHandler.effect != null)
                {
                    playerController.playerSounds.EnemyDie();
                    PlatformerUI.Instance.lootController.DropRandom(dropOnDie, GetPositionForAttack());
                }
            }
            else
            {
                rendererHandler.ShowFlashHit();
            }
        }

        /// <summary>
        /// Order matters: the stun is cleared before SetMove(false), so isPauseMove ends up false
        /// and nothing restarts movement.
        /// </summary>
        protected virtual void OnDied(StatsSystem statsSystem)
        {
            HideAttention();

            stateLogic = EnemyStateLogic.Deactivated;

            CancelStunning();
            SetMove(false);

            colliderAngerZone.enabled = false;

            // Freezes the body in place as soon as the enemy dies.
            DeathOnFloor();

            // Disabling the component also makes IsRequiredUpdate false and blocks further damage
            // through IsPossibilityDamage.
            enabled = false;
        }

        /// <summary>
        /// Runs after OnDied. A corpse that StatsSystem does not destroy is only hidden, so
        /// Activate can bring it back.
        /// </summary>
        private void OnPostDied(StatsSystem statsSystem)
        {
            isAlive = false;

            if (!statsSystem.destroyOnDie)
                gameObject.SetActive(false);
        }


        protected void DeathOnFloor()
        {
            rigidbody2D.isKinematic = true;

            colliderInTheFeet.enabled = false;
        }

        /// <summary>
        /// Polls once per frame until grounded, then freezes the body the same way DeathOnFloor
        /// does.
        /// </summary>
        IEnumerator FallOnGround()
        {
            while (!IsGrounded)
                yield return null;

            DeathOnFloor();
        }


        /// <summary>
        /// Ground-handler callback for landing: it sets the grounded flag and lets subclasses
        /// switch their jump effects.
        /// </summary>
        public void FallToTheGround(bool isMovablePlatform = false)
        {
            IsGrounded = true;

            ToggleEffectsOnJump(IsGrounded);
        }

        /// <summary>
        /// Ground-handler callback for leaving the ground, ignored while stunned, already airborne
        /// or dead. A holdPosition enemy turns and hops back (8, 7); others leap forward (15, 18).
        /// Both impulses are scaled by mass.
        /// </summary>
        public void BeInTheAir()
        {
            if (IsStunned || !IsGrounded || statsSystem.IsDied)
                return;

            if (holdPosition)
            {
                Flip();

                IsGrounded = false;

                rigidbody2D.velocity = Vector2.zero;
                rigidbody2D.AddForce(new Vector2(rendererHandler.IsRotatedRight ? 8 : -8, 7) * rigidbody2D.mass, ForceMode2D.Impulse);
            }
            else
            {
                IsGrounded = false;

                rigidbody2D.velocity = Vector2.zero;
                rigidbody2D.AddForce(new Vector2(rendererHandler.IsRotatedRight ? 15 : -15, 18) * rigidbody2D.mass, ForceMode2D.Impulse);

                ToggleEffectsOnJump(IsGrounded);
            }
        }

        /// <summary>
        /// Cancels a pending InitCanNotWalk. If the enemy was moving, it stops while keeping
        /// isPauseMove set so movement can resume.
        /// </summary>
        public override void SetStunned(bool changeIsKinematic = true)
        {
            CancelInvoke(nameof(InitCanNotWalk));

            IsStunned = true;

            if (isMove)
            {
                isPauseMove = true;
                SetMove(false, true, true);
            }
        }

        public override void CancelStunning()
        {
            if (IsStunned)
            {
                IsStunned = false;
                // Cancels any timed CancelStunning so a later stun is not cut short by an old
                // timer.
                CancelInvoke(nameof(CancelStunning));

                animator.SetBool("IsStunned", false);

                if (stunnedEffect.activeSelf)
                    stunnedEffect.SetActive(false);

                // Movement resumes only if the stun interrupted it and the enemy is still alive.
                if (isPauseMove && !statsSystem.IsDied)
                {
                    isPauseMove = false;
                    SetMove(true, true);
                }
            }
        }

        /// <summary>
        /// The stun visuals are skipped for a dead enemy.
        /// </summary>
        public override void ShowStunnedEffect()
        {
            if (!statsSystem.IsDied)
            {
                stunnedEffect.SetActive(true);
                animator.SetBool("IsStunned", true);
            }
        }


        /// <summary>
        /// Handles being unable to walk: a 0.5 s stun, a forced turn, a forced jump even while
        /// stunned, and then the chase ends.
        /// </summary>
        public void InitCanNotWalk()
        {
            if (IsStunned || IsDied)
                return;

            SetStunned(0.5f, false);

            Flip(true);

            JumpOverAnObstacle(inAnyCase: true);

            StopActivity();
        }



        public void SetGroundHandler(GroundCollisionEntity groundHandler) => this.groundHandler = groundHandler;

        #region virtual
        /// <summary>
        /// Hook for jump and landing effects; it receives the new grounded state and does nothing
        /// by default.
        /// </summary>
        protected virtual void ToggleEffectsOnJump(bool isGrounded)
        {

        }
        #endregion

        #region protected
        /// <summary>
        /// Called repeatedly while blocked. After 30 checks in a row with exactly zero velocity,
        /// the next check turns (holdPosition) or jumps and returns true. Any motion resets the
        /// count.
        /// </summary>
        protected bool IsNecessaryOverrideTheBarrier()
        {
            if (rigidbody2D.velocity == Vector2.zero)
            {
                if (delayForJump < 30)
                    delayForJump += 1;
                else
                {
                    if (holdPosition)
                        Flip();
                    else
                        JumpOverAnObstacle();

                    delayForJump = 0;
                    return true;
                };
            }
            else
                delayForJump = 0;

            return false;
        }

        /// <summary>
        /// A mass-scaled sideways impulse of 10 in the facing direction. It is scheduled 0.2 s
        /// after the upward jump impulse, so the enemy rises before it moves forward.
        /// </summary>
        protected void ImpulseHorizontal()
        { 
            rigidbody2D.AddForce((rendererHandler.IsRotatedRight? Vector2.right: Vector2.left) * 10 * rigidbody2D.mass, ForceMode2D.Impulse);
        }

        protected void JumpOverAnObstacle(bool inAnyCase = false)
        {
            // Death always blocks the jump. inAnyCase skips only the stun and grounded checks.
            if (!inAnyCase && (IsStunned || !IsGrounded) || statsSystem.IsDied)
                return;

            IsGrounded = false;

            rigidbody2D.velocity = Vector2.zero;
            rigidbody2D.AddForce(Vector2.up * 25 * rigidbody2D.mass, ForceMode2D.Impulse);
            // Cancelling first keeps two jumps in quick succession from adding two sideways
            // impulses.
            CancelInvoke("ImpulseHorizontal");
            Invoke("ImpulseHorizontal", 0.2f);

            ToggleEffectsOnJump(IsGrounded);
        }
        #endregion

        /// <summary>
        /// Off-screen handling waits 1 s. BecameVisible cancels it, so brief exits from the screen
        /// have no effect.
        /// </summary>
        public override void BecameInvisible()
        {
            if (enabled)
            {
                CancelInvoke(nameof(BecameInvisibleInvoke));
                Invoke(nameof(BecameInvisibleInvoke), 1f);
            }
        }

        public override void BecameVisible()
        {
            CancelInvoke(nameof(BecameInvisibleInvoke));

            // Nothing more is needed if the enemy was never disabled, and a dead one stays off.
            if (enabled || IsDied)
                return;

            colliderAngerZone.enabled = true;
            rigidbody2D.isKinematic = false;
            RefreshTimeChangeDirection();

            // The walking sound was stopped while off-screen and resumes only if the enemy is
            // still marked as moving.
            if (isMove)
                runningAudioSourc.Play();

            enabled = true;
        }

        /// <summary>
        /// An enemy off-screen during a chase gives up and turns around. A grounded one is frozen
        /// as kinematic with its anger zone and sound off; an airborne one keeps its physics so it
        /// can land.
        /// </summary>
        void BecameInvisibleInvoke()
        {
            if (stateLogic == EnemyStateLogic.AttackTarget)
            {
                Flip();
                StopActivity();
            }
            StopMoveXRigidbody();

            if (IsGrounded)
            {
                rigidbody2D.isKinematic = true;
                colliderAngerZone.enabled = false;

                runningAudioSourc.Stop();
            }

            enabled = false;
        }

        /// <summary>
        /// Stunned or disabled enemies skip logic updates.
        /// </summary>
        public override bool IsRequiredUpdate() => enabled && !IsStunned;

        /// <summary>
        /// A dead enemy only has its sliding stopped; the subclass logic runs only while alive.
        /// </summary>
        public override void UpdateLogic()
        {
            if (statsSystem.IsDied)
            {
                StopMoveXRigidbody();
                return;
            }

            UpdateLogicAction();
        }

        /// <summary>
        /// Advances the skeleton renderer only when it reports that it needs an update.
        /// </summary>
        public override void RendererUpdate()
        {
            if (skeletonUpdater.IsRequiredUpdate())
                skeletonUpdater.UpdateLogic();
        }


        /// <summary>
        /// Always shows and enables the object. A deactivated enemy (after death) gets its state,
        /// colliders, physics and setup pose reset. An enemy that was not deactivated is marked not
        /// to be destroyed on death and not to randomize its start position.
        /// </summary>
        public override void Activate(bool isAgression = false)
        {
            gameObject.SetActive(true);
            enabled = true;
            isAlive = true;

            if (stateLogic == EnemyStateLogic.Deactivated)
            {
                SetDieAnimation(false);
                rendererHandler.OnActiveEntity();

                stateLogic = EnemyStateLogic.SearchTarget;
                colliderAngerZone.enabled = true;
                colliderInTheFeet.isTrigger = false;
                statsSystem.ActivateAllColliders();

                StopMoveXRigidbody();
                rigidbody2D.isKinematic = false;
                (skeletonUpdater as Spine.Unity.SkeletonRenderer).skeleton.SetToSetupPose();

                // The skeleton is updated once so the reset pose shows at once instead of the last
                // death frame.
                if (skeletonUpdater.IsRequiredUpdate())
                    skeletonUpdater.UpdateLogic();
            }
            else
            {
                statsSystem.destroyOnDie = false;
                isRandomizeStartPosition = false;
            }
        }

        /// <summary>
        /// Activates first, then restores stats through a spawn at the given position.
        /// </summary>
        public override void Activate(Vector3 spawnPosition, bool isAgression = false)
        {
            Activate(isAgression);

            statsSystem.Spawn(restore: true, spawnPosition);
        }

        /// <summary>
        /// Deactivation goes through the stats system's kill rather than hiding the object
        /// directly.
        /// </summary>
        public override void Deactivate() => statsSystem.KillSelf();

        /// <summary>
        /// Key made of the object name up to the first underscore, e.g. "Ram_03" gives "Ram"; a
        /// name without an underscore is returned whole.
        /// </summary>
        public override string GetDistinctive() => gameObject.name.Split(new[] { '_' }, 2)[0];

        /// <summary>
        /// Only the first two limits are used, as the patrol min and max; limit3 is ignored.
        /// </summary>
        public override void SetSpecificParams(float limit1, float limit2, float limit3)
        {
            holdLimits.min = limit1;
            holdLimits.max = limit2;
        }
    }
}
