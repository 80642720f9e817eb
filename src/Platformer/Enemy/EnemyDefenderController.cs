/*
 * Runs a ground enemy that chases the player, fires lightning from mid range and grabs the player
 * at close range. The grab runs from UpdateLogicAction through AttackTarget, which sets up
 * repeated melee damage and subscribes StopGrab to the UI progress bar's OnDone. StopGrab then
 * runs the StopGrabed coroutine, which releases the player, stuns this enemy for a time and
 * resumes the chase. While the grab is in progress, the enemy ignores damage checks and stuns.
 * Both the death handler and the post-death event release a player who is still held.
 */
using System.Collections;
using Platformer.Attack;
using UnityEngine;

namespace Platformer.Enemy
{
    public class EnemyDefenderController : EnemyGroundCore
    {
        /// <summary>
        /// Given in world units, but squared once in Start so it can be compared with squared
        /// distances; the default of 4 becomes 16.
        /// </summary>
        [SerializeField] private float grabRange = 4f;
        [Header("Grab logic")]
        [SerializeField] private Transform grabTargetPosition = null;
        [SerializeField] private AudioClip grabPlayerSound = null, fallOnGround = null;
        [SerializeField] private LightningBoltScript lightningAttack = null;
        [Header("Particles")]
        [SerializeField] private ParticleSystem jatFire = null;
        [SerializeField] private ParticleSystem electroAttack = null, playerFreeExplosion = null, jetFireExplosion = null;

        /// <summary>
        /// Time.time after which the next lightning shot is allowed.
        /// </summary>
        private float timeNextRangeAttack;
        /// <summary>
        /// Interval in seconds between the repeated DealDamage calls during a grab.
        /// </summary>
        private float attackRate = .46f;

        // Internal
        private void Start()
        {
            base.Start();
            // Lets the player be released again after death handling, in case the grab was still
            // active.
            statsSystem.OnPostDied += StatsSystem_OnPostDied;
            grabRange *= grabRange;
            SetRandomStartPosition();
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (statsSystem.IsDied)
            {
                return;
            }
            if (stateLogic == EnemyStateLogic.SearchTarget && collision.CompareTag("Player"))
            {
                AgressionEnable();
                // Attention is shown here because AgressionEnable itself does not show it; the
                // damage and Activate paths start aggression without it.
                ShowAttention();
            }
        }

        private void OnTriggerExit2D(Collider2D collision)
        {
            if (statsSystem.IsDied)
            {
                return;
            }
            // The chase ends on exit only when the enemy is grounded, so a player leaving the zone
            // while the enemy is in the air stays targeted. Patrol movement resumes because isMove
            // is set.
            if (IsGrounded && stateLogic == EnemyStateLogic.MoveToTarget && collision.CompareTag("Player"))
            {
                stateLogic = EnemyStateLogic.SearchTarget;
                isMove = true;
                animator.SetBool("IsWalk", false);
                colliderAngerZone.size = defaultSizeAngerZone;
                HideAttention();
            }
        }

        protected override void UpdateLogicAction()
        {
            switch (stateLogic)
            {
                case EnemyStateLogic.SearchTarget:
                    if (IsLimitPosition())
                    {
                        Flip(true);
                    }
                    break;
                case EnemyStateLogic.MoveToTarget:
                    // Because && binds tighter than ||, this reads as (holdPosition and at the
                    // limit) or the player is on a different plane.
                    if (holdPosition && IsLimitPosition() || IsPlayerOnDifferentPlane()) // Extreme point or it behind tunel
                    {
                        Flip(false);
                        StopActivity();
                        return;
                    }
                    // isPauseMove records that this code stopped the movement, so movement is
                    // restored only when it was paused here and not when it was stopped elsewhere.
                    if (playerController.PlayerHasNoControl())
                    {
                        if (isMove)
                        {
                            isPauseMove = true;
                            isMove = false;
                        }
                        return;
                    }
                    else
                    {
                        if (isPauseMove)
                        {
                            isPauseMove = false;
                            isMove = true;
                        }
                    }

                    LookAtTarget(playerController.transform.position);
                    float sqrDistance = (transform.position - playerController.transform.position).sqrMagnitude;
                    // A grab needs the enemy to be grounded, alive and within the squared grab
                    // range.
                    if (IsGrounded && sqrDistance < grabRange && !IsDied)
                    {
                        stateLogic = EnemyStateLogic.AttackTarget;
                        animator.SetBool("IsAttack", true);
                        AttackTarget();
                    }
                    else if (sqrDistance < 36 && timeNextRangeAttack < Time.time)
                    {
                        timeNextRangeAttack = Time.time + 1.5f;
                        lightningAttack.Activate(true);
                        DealDamage();
                    }
                    break;
            }
        }

        public override void UpdatePhisic()
        {
            // Movement happens only on the ground and only on patrol or in a chase; AttackTarget
            // and Stopped leave the body still.
            if (IsGrounded && isMove)
            {
                if (stateLogic == EnemyStateLogic.SearchTarget || 
                    stateLogic == EnemyStateLogic.MoveToTarget)
                {
                    if (IsNecessaryOverrideTheBarrier())
                    {
                        return;
                    }
                    Move();
                }
            }
        }

        protected override void OnTakeDamage(StatsSystem.DamageEventHandler damageEventHandler)
        {
            base.OnTakeDamage(damageEventHandler);
            if (stateLogic == EnemyStateLogic.SearchTarget)
            {
                // Damage taken while on patrol starts aggression unless the event is marked as the
                // latest damage.
                if (damageEventHandler.isLatestDamageTaken == false)
                {
                    AgressionEnable();
                }
            }
        }

        protected override void OnDied(StatsSystem statsSystem)
        {
            // Releases the player if a grab is in progress or if the player's transform currently
            // has a parent.
            if (stateLogic == EnemyStateLogic.AttackTarget || 
                playerController.transform.parent != null)
            {
                StopGrab();
            }
            jatFire.Stop();
            PlayFallOnGroundSound();
            base.OnDied(statsSystem);
        }

        private void StatsSystem_OnPostDied(StatsSystem obj)
        {
            if (stateLogic == EnemyStateLogic.AttackTarget || 
                playerController.transform.parent != null)
            {
                // Repeats the release check after death, when StopGrab takes its dead branch and
                // releases at once.
                StopGrab();
            }  
        }

        private void PlayFallOnGroundSound()
        {
            AudioPlatformer.Instance.
                    PlaySoundShortAtPoint(fallOnGround, AudioPlatformer.AudioGroups.Effect, transform.position, 0.5f);
        }

        protected override void StopActivity()
        {
            // Unlike the trigger exit, this leaves isMove unchanged.
            if (IsGrounded && stateLogic == EnemyStateLogic.MoveToTarget)
            {
                stateLogic = EnemyStateLogic.SearchTarget;
                animator.SetBool("IsWalk", false);
                colliderAngerZone.size = defaultSizeAngerZone;
                HideAttention();
            }
        }

        public override void Activate(bool isAgression = false)
        {
            base.Activate(isAgression);
            if (isAgression && stateLogic == EnemyStateLogic.SearchTarget)
            {
                AgressionEnable();
            }
        }

        public override bool IsPossibilityDamage(IUniqueAttack weaponEffect)
        {
            // While the player is held, this enemy cannot be damaged.
            if (stateLogic == EnemyStateLogic.AttackTarget)
            {
                return false;
            }

            return base.IsPossibilityDamage(weaponEffect);
        }

        public override void SetStunned(bool changeIsKinematic = true)
        {
            // While the player is held, stuns are ignored.
            if (stateLogic == EnemyStateLogic.AttackTarget)
            {
                return;
            }

            base.SetStunned(changeIsKinematic);
        }

        public override void ShowStunnedEffect()
        {
            if (stateLogic == EnemyStateLogic.AttackTarget)
            {
                return;
            }

            base.ShowStunnedEffect();
        }

        private void AgressionEnable()
        {
            stateLogic = EnemyStateLogic.MoveToTarget;
            isMove = true;
            animator.SetBool("IsWalk", true);
            // Multiplies the current size; every caller runs this only from SearchTarget, so it is
            // not compounded within one chase.
            colliderAngerZone.size *= multiplSizeAngerZone;
        }

        protected override void ToggleEffectsOnJump(bool isGrounded)
        {
            // The jet explosion plays while the enemy is airborne and stops when it lands.
            if (isGrounded)
            {
                jetFireExplosion.Stop();
            }
            else
            {
                jetFireExplosion.Play();
            }
        }

        public override Vector3 GetPositionForAttack()
        {
            return transform.position;
        }

        // Grabed

        public void StopGrab()
        {
            // Unity's null check is true for a destroyed object; in that case, or when dead, the
            // player is released at once without the stun sequence.
            if (this == null || IsDied)
            {
                playerController.SetGrabed(false, null, bodyTransform);
                return;
            }
            // Ends the repeating grab damage started in AttackTarget.
            CancelInvoke(nameof(DealDamage));
            StartCoroutine(StopGrabed());   
        }

        protected IEnumerator StopGrabed()
        {
            // A living enemy first plays the player's leg hit and waits 0.2 seconds before letting
            // go.
            if (!statsSystem.IsDied)
            {
                playerController.playerRenderer.HitLeg();
                yield return new WaitForSeconds(0.2f);
            }
            playerController.SetGrabed(false, null, bodyTransform);
            yield return null;
            // A living enemy enters Stopped after the release, so UpdateLogicAction and
            // UpdatePhisic do nothing until the wake-up.
            if (!statsSystem.IsDied)
            {
                PlayFallOnGroundSound();
                stateLogic = EnemyStateLogic.Stopped;
                animator.SetTrigger("StunedTrig");
            }
            runningAudioSourc.Stop();
            playerFreeExplosion.Play();
            jatFire.Stop();
            electroAttack.Stop();
            yield return null;
            animator.SetBool("IsAttack", false);
            // Stun lasts 3 seconds, then the wake-up takes 1.7 seconds, so a living enemy chases
            // again about 4.9 seconds after release.
            yield return new WaitForSeconds(3);
            if (statsSystem.IsDied)
            {
                yield break;
            }
            animator.SetTrigger("WakeUpTrig");
            // Undoes the kinematic body set in AttackTarget so physics moves the enemy again.
            rigidbody2D.isKinematic = false;
            yield return new WaitForSeconds(1.7f);
            if (!statsSystem.IsDied)
            {
                // Chasing resumes only if the enemy is still alive after the wake-up.
                stateLogic = EnemyStateLogic.MoveToTarget;
                isMove = true;
                jatFire.Play();
                runningAudioSourc.Play();
            }
        }

        protected void AttackTarget()
        {
            // Stopping and making the body kinematic keeps physics from moving the enemy while it
            // holds the player.
            rigidbody2D.velocity = Vector2.zero;
            rigidbody2D.isKinematic = true;
            isMove = false;
            electroAttack.Play();
            AudioPlatformer.Instance.
                PlaySoundShortAtPoint(grabPlayerSound, AudioPlatformer.AudioGroups.Effect, bodyTransform.position, 1);
            // The grab lasts until the UI progress bar reports done, which calls StopGrab.
            PlatformerUI.Instance.progressBar.OnDone += StopGrab;
            playerController.SetStunned(true);
            Invoke(nameof(GrabPlayer), 0.3f);
            // The first hit comes at 0.2 seconds and then every 0.46 seconds (0.2, 0.66, 1.12 and
            // so on); the player is attached at 0.3 seconds.
            InvokeRepeating(nameof(DealDamage), 0.2f, attackRate);
        }

        /// <summary>
        /// Attack description passed with each grab hit: a melee attack with no effect duration, no
        /// damage over time, white colours and no spawned effects.
        /// </summary>
        private struct MealeAttackDefender : IUniqueAttack
        {
            public float DurationEffect => 0;
            public float DOTValue => 0;
            public float DOTDelay => 0;
            public float AnimationSpeed => 1;
            public Color ColorAmmunition => Color.white;
            public AttackType AttackType => AttackType.Melee;

            public bool ApplyAttackCounts(int atackCount, EnemyCore targetEntity)
            {
                return false;
            }
            public Color GetColorEntity()
            {
                return Color.white;
            }
            public GameObject GetDieEffect(Transform spawnPosition)
            {
                return null;
            }
            public GameObject GetEffectOnAttack(Transform spawnPosition)
            {
                return null;
            }
            public bool IsEnabledPerAttack()
            {
                return false;
            }
            public bool IsPlayDieAnimation()
            {
                return false;
            }
        }

        private void GrabPlayer()
        {
            // Attaches the player at grabTargetPosition relative to this enemy's body.
            playerController.SetGrabed(true, grabTargetPosition, bodyTransform);
        }

        private void DealDamage()
        {
            playerController.statsPlayer.TakeDamage(damage, new MealeAttackDefender());
        }
    }
}
