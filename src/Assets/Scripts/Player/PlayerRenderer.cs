using UnityEngine;

namespace Platformer.Player
{
    /// <summary>
    /// The look of the player: the dog's Spine skeleton posed by the Animator beside it, on the body object under the
    /// player (PlayerController.playerRenderer). PlayerController, PlayerAttackSystem, StatsPlayer and PlatformerUI tell it
    /// what the dog does (runs, jumps, aims and shoots, kicks, dies...) and it sets the animator's parameters; it also
    /// turns the body to face left or right, flashes the body when the player is hit and fires the jetpack of the
    /// double jump.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(MeshRenderer))]
    public class PlayerRenderer : MonoBehaviour
    {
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
        /// The "tint black" colour of the Spine skeleton shader: set to a light colour it flashes a body, Color.clear is
        /// its rest value. The enemies' renderers flash through it too.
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

        /// <summary>
        /// Running speed (0..1). With isFaceToMovement the dog runs the way it faces, whatever the sign of value;
        /// without it (legs running while aiming) value is relative to the face: 1 forward, -1 backward.
        /// </summary>
        public void SetRunning(float value, bool isFaceToMovement = true)
        {
            float speed = isFaceToMovement ? Mathf.Abs(value) : value;
            isRunning = speed != 0f;
            animator.SetFloat(idSpeed, speed);
        }

        /// <summary>
        /// The player stops on the ground: the run ends with the stop animation.
        /// </summary>
        public void SetStopRunning()
        {
            if (isRunning && isGrounded)
            {
                animator.SetTrigger(idStopRun);
            }
            isRunning = false;
            animator.SetFloat(idSpeed, 0f);
        }

        /// <summary>
        /// Vertical speed while in the air: rising, then falling poses.
        /// </summary>
        public void SetJump(float velocityY)
        {
            animator.SetFloat(idVelocityY, velocityY);
        }

        public void SetTurboJump()
        {
            animator.SetTrigger(idTurboJump);
        }

        /// <summary>
        /// Fires the jetpack for duration seconds.
        /// </summary>
        public void JatFireActivate(float duration)
        {
            if (jatFire == null)
            {
                return;
            }
            CancelInvoke("JatFireStop");
            jatFire.Play();
            Invoke("JatFireStop", duration);
        }

        private void JatFireStop()
        {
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
            if (faceRight != isFaceRotatedRight)
            {
                FlipFaceRotation();
            }
        }

        /// <summary>
        /// Faces the way of a horizontal input: right above 0, left below 0, unchanged at 0.
        /// </summary>
        public void SetFaceRotation(float horizontal)
        {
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

        /// <summary>
        /// Aims the weapon: angle 90 is straight ahead, less is down, more is up.
        /// </summary>
        public void SetArrowAttack(float angle, bool isAttack)
        {
            animator.SetFloat(idAngleAttack, angle);
            SetArrowAttack(isAttack);
        }

        /// <summary>
        /// Speed of the shooting animation: the weapon's AnimationSpeed, 0 while it has no ammunition.
        /// </summary>
        public void SetAttackSpeed(float speed)
        {
            animator.SetFloat(idAttackSpeed, speed);
        }

        public void MeleeAttack()
        {
            animator.SetTrigger(idMeleeAttack);
        }

        /// <summary>
        /// Kicks with the leg (freeing itself from an enemy's grab).
        /// </summary>
        public void HitLeg()
        {
            animator.SetTrigger(idHitLeg);
        }

        #endregion

        #region Health and state

        public void ShowFlashHit(StatsSystem.DamageEventHandler damageEventHandler)
        {
            if (isDied || IsInvoking("HideFlashHit"))
            {
                return;
            }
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

            if (isDie)
            {
                SetArrowAttack(false);
                SetRunning(0f);
                JatFireStop();
                CancelInvoke("HideFlashHit");
                HideFlashHit();
            }
        }

        /// <summary>
        /// Whether the player has the controls (they are hidden in cut-scenes, menus and on death).
        /// </summary>
        public void SetHasControll(bool hasControll)
        {
            animator.SetBool(idHasControll, hasControll);
        }

        /// <summary>
        /// Called every frame while the player does nothing: now and then plays one of the random idles, when the dog
        /// stands on the ground doing nothing else.
        /// </summary>
        public void SetRandomIdle()
        {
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
