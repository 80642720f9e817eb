/*
 * Visual side of the player. It forwards movement, attack and state changes to Animator parameters
 * through hashes cached once for the class. It faces left or right by setting the local y rotation
 * to 180 or 0, runs jet fire particles for timed bursts and briefly tints the mesh on a hit. Flags
 * mirroring grounded, running, attacking and died decide when the stop-run trigger, hit flash and
 * random idle may play. Timers use Invoke with method names, so renaming JatFireStop or
 * HideFlashHit breaks them without any error.
 */
using UnityEngine;

namespace Platformer.Player
{
    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(MeshRenderer))]
    public class PlayerRenderer : MonoBehaviour
    {
        /// <summary>
        /// Hashes avoid string lookups on each Animator call; the names must match the controller's
        /// parameters exactly.
        /// </summary>
        private static readonly int idIsGrounded = Animator.StringToHash("IsGrounded");
        private static readonly int idSpeed = Animator.StringToHash("Speed");
        private static readonly int idStopRun = Animator.StringToHash("StopRunTrigg");
        private static readonly int idVelocityY = Animator.StringToHash("VelocityY");
        private static readonly int idTurboJump = Animator.StringToHash("TurboJumpTrigg");
        private static readonly int idIsAttack = Animator.StringToHash("IsAttack");
        private static readonly int idAngleAttack = Animator.StringToHash("angle");
        private static readonly int idAttackSpeed = Animator.StringToHash("AttackSpeed");
        private static readonly int idMeleeAttack = Animator.StringToHash("MeleeAttackTrigg");
        private static readonly int idHitLeg = Animator.StringToHash("HitLegTrigg");
        private static readonly int idIsDie = Animator.StringToHash("IsDie");
        private static readonly int idHasControll = Animator.StringToHash("HasControll");
        private static readonly int idRandomIdle = Animator.StringToHash("RandomIdleTrigg");

        /// <summary>
        /// The starting facing comes from the serialized value; Awake applies it to the transform.
        /// </summary>
        [SerializeField] private bool isFaceRotatedRight = true;
        [SerializeField] private ParticleSystem jatFire = null;
        [SerializeField] private Color flashHitColor = Color.gray;

        private Animator animator;
        private MeshRenderer mainRenderer;

        private bool isGrounded;
        private bool isRunning;
        private bool isAttacking;
        private bool isDied;
        private float nextRandomIdleTime;

        /// <summary>
        /// Shader colour property used for the hit tint; HideFlashHit writes Color.clear to it.
        /// </summary>
        public string BlackColorID { get { return "_Black"; } }

        public bool IsFaceRotatedRight { get { return isFaceRotatedRight; } }

        private void Awake()
        {
            animator = GetComponent<Animator>();
            mainRenderer = GetComponent<MeshRenderer>();
            ApplyFaceRotation();
        }

        #region Movement

        public void SetGrounded(bool isGrounded)
        {
            this.isGrounded = isGrounded;
            animator.SetBool(idIsGrounded, isGrounded);
        }

        public void SetRunning(float value, bool isFaceToMovement = true)
        {
            // With isFaceToMovement the speed is made positive because rotation already shows the
            // facing; otherwise the sign is kept, so -2 stays -2.
            float speed = isFaceToMovement ? Mathf.Abs(value) : value;
            isRunning = speed != 0f;
            animator.SetFloat(idSpeed, speed);
        }

        public void SetStopRunning()
        {
            // The stop trigger fires only when a run stops on the ground; stopping in the air only
            // sets speed to zero.
            if (isRunning && isGrounded)
            {
                animator.SetTrigger(idStopRun);
            }
            isRunning = false;
            animator.SetFloat(idSpeed, 0f);
        }

        public void SetJump(float velocityY)
        {
            animator.SetFloat(idVelocityY, velocityY);
        }

        public void SetTurboJump()
        {
            animator.SetTrigger(idTurboJump);
        }

        public void JatFireActivate(float duration)
        {
            if (jatFire == null)
            {
                return;
            }
            // Cancelling first makes a new burst replace the old timer: activating for 1 s and
            // again for 1 s half a second later stops at 1.5 s.
            CancelInvoke("JatFireStop");
            jatFire.Play();
            Invoke("JatFireStop", duration);
        }

        private void JatFireStop()
        {
            // Also cancels when called directly, as from SetDie, so no scheduled stop stays
            // pending.
            CancelInvoke("JatFireStop");
            if (jatFire != null)
            {
                jatFire.Stop();
            }
        }

        #endregion

        #region Face rotation

        public void FlipFaceRotation()
        {
            isFaceRotatedRight = !isFaceRotatedRight;
            ApplyFaceRotation();
        }

        public void SetFaceRotation(bool faceRight)
        {
            // Flips only on a change, so repeated calls for the same side leave the rotation
            // alone.
            if (faceRight != isFaceRotatedRight)
            {
                FlipFaceRotation();
            }
        }

        public void SetFaceRotation(float horizontal)
        {
            // Zero leaves the facing unchanged, so a target straight above or an idle input keeps
            // the current side.
            if (horizontal > 0f)
            {
                SetFaceRotation(true);
            }
            else if (horizontal < 0f)
            {
                SetFaceRotation(false);
            }
        }

        public void LookAtTarget(Transform target)
        {
            if (target == null)
            {
                return;
            }
            SetFaceRotation(target.position.x - transform.position.x);
        }

        private void ApplyFaceRotation()
        {
            Vector3 rotate = transform.localEulerAngles;
            // Only y is rewritten; x and z keep their current values.
            rotate.y = isFaceRotatedRight ? 0f : 180f;
            transform.localEulerAngles = rotate;
        }

        #endregion

        #region Attack

        public void SetArrowAttack(bool isAttack)
        {
            isAttacking = isAttack;
            animator.SetBool(idIsAttack, isAttack);
        }

        public void SetArrowAttack(float angle, bool isAttack)
        {
            animator.SetFloat(idAngleAttack, angle);
            SetArrowAttack(isAttack);
        }

        public void SetAttackSpeed(float speed)
        {
            animator.SetFloat(idAttackSpeed, speed);
        }

        public void MeleeAttack()
        {
            animator.SetTrigger(idMeleeAttack);
        }

        public void HitLeg()
        {
            animator.SetTrigger(idHitLeg);
        }

        #endregion

        #region Health and state

        public void ShowFlashHit(StatsSystem.DamageEventHandler damageEventHandler)
        {
            // Only one flash at a time: while a hide is scheduled further hits are ignored, so
            // rapid hits give a single 0.2 s flash.
            if (isDied || IsInvoking("HideFlashHit"))
            {
                return;
            }
            // Reading Renderer.material gives this renderer its own material instance, so the tint
            // does not spread to other objects that share the material.
            mainRenderer.material.SetColor(BlackColorID, flashHitColor);
            Invoke("HideFlashHit", 0.2f);
        }

        private void HideFlashHit()
        {
            mainRenderer.material.SetColor(BlackColorID, Color.clear);
        }

        public void SetDie(bool isDie)
        {
            isDied = isDie;
            animator.SetBool(idIsDie, isDie);

            // Dying stops everything that could keep playing: the attack pose, run speed, jet fire
            // and any hit tint.
            if (isDie)
            {
                SetArrowAttack(false);
                SetRunning(0f);
                JatFireStop();
                CancelInvoke("HideFlashHit");
                HideFlashHit();
            }
        }

        public void SetHasControll(bool hasControll)
        {
            animator.SetBool(idHasControll, hasControll);
        }

        public void SetRandomIdle()
        {
            // Plays only when standing idle on the ground, and at most once per 8 s of scaled
            // time; for example, after a play at 10 s the next can come at 18 s, so callers may
            // call this every frame.
            if (isDied || isAttacking || isRunning || !isGrounded || Time.time < nextRandomIdleTime)
            {
                return;
            }
            nextRandomIdleTime = Time.time + 8f;
            animator.SetTrigger(idRandomIdle);
        }

        #endregion
    }
}
