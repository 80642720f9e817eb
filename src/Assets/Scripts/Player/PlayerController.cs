/*
 * Central player component: it moves the rigidbody horizontally, handles ground and double jumps,
 * stun, grabbing, facing and ground particles. It exposes itself through the static CurrentPlayer,
 * which Awake sets and OnDestroy clears. FallToTheGround and BeInTheAir update the grounded flag
 * held by the GroundCollisionEntity. Stun is a flag plus a scheduled CancelStunning invoke, and
 * movement, jumping and the attack system all check it. Once per second after the first 3 s, it
 * checks for an enemy just above the head and otherwise asks the attack system for a melee strike.
 */
using DG.Tweening;
using Platformer.Player;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Platformer
{
	[RequireComponent(typeof(PlayerAttackSystem))]
	[RequireComponent(typeof(StatsPlayer))]
	[DisallowMultipleComponent]
	[RequireComponent(typeof(PlayerSounds))]
	[RequireComponent(typeof(Rigidbody2D))]
	[RequireComponent(typeof(GroundCollisionEntity))]
	public class PlayerController : MonoBehaviour, IGroundWalker, IStunningHandller
	{
		/// <summary>
		/// Set in Awake and cleared in OnDestroy. Other components read it in their Start.
		/// </summary>
		public static PlayerController CurrentPlayer { get; private set; }

		[SerializeField]
		private float maxMovementSpeed = 0;
		[SerializeField]
		private ParticleSystem jumpSmoke = null;
		[SerializeField]
		private ParticleSystem jumpLight = null;

		[System.Obsolete("Old system direction bombshell")]
		public GameObject directoryAttack;
		[SerializeField]
		private GameObject stunnedEffect = null;
		public PlayerRenderer playerRenderer;

		/// <summary>
		/// These hide the inherited members with references cached in Awake.
		/// </summary>
		public new Transform transform { get; private set; }
		public new Rigidbody2D rigidbody2D { get; private set; }
		public StatsPlayer statsPlayer { get; private set; }
		public PlayerAttackSystem attackSystem { get; private set; }
		public PlayerSounds playerSounds { get; private set; }
		/// <summary>
		/// -1 or 1 while moving and 0 after StopMovement. A value of 0 makes StopMovement return
		/// early and makes DelayJump clear horizontal velocity.
		/// </summary>
		private float lastHorizontalValue;

		/// <summary>
		/// Earliest time a double jump may fire, 0.45 s after a ground jump. An earlier request is
		/// delayed until then.
		/// </summary>
		private float timeForDoubleJump;
		private bool canDoublejump;
		private bool isPreparationForJump;

		private ParticleSystem fallParticle;
		private ParticleSystem trackOnGround;
		/// <summary>
		/// False when the track prefab had no ParticleSystem, which keeps EnabledTrackOnGround away
		/// from a missing reference.
		/// </summary>
		private bool isExistTrackOnGround;
		private GroundCollisionEntity groundHandler;
		private LayerMask enemyLayer;

		/// <summary>
		///  Player has stunning and no control.
		/// </summary>
		public bool IsStunned { get; set; }

		/// <summary>
		/// The ground handler owns the flag. The setter also mirrors it to the renderer.
		/// </summary>
		public bool IsGrounded
		{
			get
			{
				return groundHandler.IsGrounded;
			}
			private set
			{
				groundHandler.IsGrounded = value;
				playerRenderer.SetGrounded(value);
			}
		}

		private void Awake()
		{
			this.rigidbody2D = GetComponent<Rigidbody2D>();
			this.attackSystem = GetComponent<PlayerAttackSystem>();
			this.statsPlayer = GetComponent<StatsPlayer>();
			this.playerSounds = GetComponent<PlayerSounds>();
			this.groundHandler = GetComponent<GroundCollisionEntity>();
			this.transform = GetComponent<Transform>();
			this.groundHandler.SetGroundWalker(this);

			CurrentPlayer = this;
		}

		void Start()
		{
			PlatformerUI.Instance.SetAttackHandlerPlayer(false);
			statsPlayer.OnTakeDamage += playerRenderer.ShowFlashHit;
			enemyLayer = LayerMask.GetMask("EnemyEntity");

			// First call after 3 s, then every second. The method is looked up by its name string,
			// so the name must match.
			this.InvokeRepeating("CallEventPerSecond", 3f, 1f);
		}

		private void OnDestroy()
		{
			CurrentPlayer = null;
		}

		private void CallEventPerSecond()
		{
			Vector2 eyePosition = this.transform.position + Vector3.up * 2f;

			// Segment from 2 to 3 units above the player's position, checked only against the
			// EnemyEntity layer.
			RaycastHit2D hasEnemy = Physics2D.Linecast(eyePosition, eyePosition + Vector2.up * 1f, this.enemyLayer);

			if (hasEnemy)
			{
				var walker = hasEnemy.collider.GetComponent<IGroundWalker>();

				if (walker != null)
				{
					walker.InitCanNotWalk();
				}
			}
			else
			{
				// With no enemy overhead, each tick attempts a melee strike. TryMeleeAttack
				// applies its own control and overlap checks.
				this.attackSystem.TryMeleeAttack();
			}
		}

        /// <summary>
        /// Player cannot control because bigbuton is not active or stunning
        /// </summary>
        public bool PlayerHasNoControl()
        {
            // True when stunned or dead. Otherwise, an unpaused game defers to
            // playerHasControllButtons, and a paused game returns false.
            if (IsStunned || statsPlayer.IsDied)
                return true;
            else if (!statsPlayer.platformUI.isGamePaused)
            {
                if (statsPlayer.platformUI.playerHasControllButtons)
                    return false;
                else
                    return true;
            }

            return false;
        }

        public void StopActive()
        {
            StopMovement();

            attackSystem.ArrowAttackStop();
        }
        /// <summary>
        /// A stun with no expiry: CancelStunning or a timed overload ends it. Pending
        /// CancelStunning invokes are cancelled, so an older timer cannot cut the new stun short.
        /// </summary>
        public void SetStunned(bool changeIsKinematic = false)
        {
            StopActive();
            CancelInvoke("CancelStunning");

            IsStunned = true;
            if (changeIsKinematic)
                rigidbody2D.isKinematic = true;
        }

        public void CancelStunning()
        {
            IsStunned = false;

            // SetStunned stopped the ranged attack through StopActive, so it resumes here if the
            // attack joystick is still active.
            if (PlatformerUI.Instance.attackJoystick.IsActive)
            {
                attackSystem.StartAttack();
            }

            playerRenderer.SetRunning(0);
            rigidbody2D.isKinematic = false;
            statsPlayer.HideScreanFrame();

            if (stunnedEffect.activeSelf)
                stunnedEffect.SetActive(false);
        }

        /// <summary>
        /// A duration of 0 or less leaves the stun indefinite. For example, melee passes 0.65, so
        /// release is scheduled 0.65 s later.
        /// </summary>
        public void SetStunned(float duration, bool changeIsKinematic = false)
        {
            SetStunned(changeIsKinematic);

            if (duration > 0f)
            {
                Invoke("CancelStunning", duration);
            }
        }

        public void ShowStunnedEffect()
        {
            statsPlayer.ShowStunFrame();
            stunnedEffect.SetActive(true);
        }

        public void SetValuesOnLevel(GameObject fallParticlePref, AudioClip runningAudioClip, GameObject trackOnGroundPrefab)
        {
            this.playerSounds.SetRunningSound(runningAudioClip);
            SetFallParticle(fallParticlePref);
            SetTrackOnGroundParticle(trackOnGroundPrefab);
        }

        /// <summary>
        /// A null prefab keeps the current particle. An instance named after the prefab plus
        /// "(Clone)", the name Instantiate gives copies, counts as the same one and is not rebuilt.
        /// </summary>
        public void SetFallParticle(GameObject fallParticlePref)
        {
            if (fallParticlePref)
            {
                if (!(fallParticle is null))
                {
                    if (fallParticle.gameObject.name == fallParticlePref.name + "(Clone)")
                    {
                        return;
                    }

                    Destroy(fallParticle.gameObject);
                }

                var fallParticleGO = Instantiate(fallParticlePref, groundHandler.transform, false);
                // Placed 1.6 units below the ground handler, at foot level.
                fallParticleGO.transform.localPosition = Vector3.up * -1.6f;
                fallParticle = fallParticleGO.GetComponent<ParticleSystem>();
            }
        }

        public void SetTrackOnGroundParticle(GameObject trackOnGroundPrefab)
        {
            if (trackOnGroundPrefab)
            {
                if (isExistTrackOnGround)
                {
                    if (trackOnGround.gameObject.name == trackOnGroundPrefab.name + "(Clone)")
                    {
                        return;
                    }

                    Destroy(trackOnGround.gameObject);
                }

                var trackOnGroundGO = Instantiate(trackOnGroundPrefab, playerRenderer.transform, false);
                trackOnGroundGO.transform.localPosition = Vector3.zero;
                trackOnGround = trackOnGroundGO.GetComponent<ParticleSystem>();
                isExistTrackOnGround = !(trackOnGround is null);
            }
        }

        /// <summary>
        /// Reparents to grabParent and sets each scale axis to ±1 while keeping mirroring, so
        /// (-1.3, 1.3, 1) becomes (-1, 1, 1). Grabbing makes the player kinematic with an
        /// indefinite stun at the parent's origin. Release cancels the stun and clears rotation.
        /// </summary>
        public void SetGrabed(bool isGrabed, Transform grabParent, Transform lookTarget)
        {
            PlatformerUI.Instance.ShowProgressSynergy(isGrabed);
            transform.parent = grabParent;
            var signedScale = new Vector3(Mathf.Sign(transform.localScale.x), Mathf.Sign(transform.localScale.y), Mathf.Sign(transform.localScale.z));
            transform.localScale = signedScale;
            LookAtTarget(lookTarget);
            playerRenderer.SetGrounded(!isGrabed);

            if (isGrabed)
            {
                SetStunned(true);
                statsPlayer.ShowStunFrame();
                transform.localPosition = Vector2.zero;
                playerRenderer.SetJump(-1);
                playerSounds.PlayBreathing();
            }
            else
            {
                CancelStunning();
                statsPlayer.HideScreanFrame();
                transform.eulerAngles = Vector3.zero;
                playerRenderer.SetJump(0);
                playerSounds.StopBreathing();
            }
        }

        public void PushInDirection(Vector2 direction)
        {
            // Velocity is cleared and the force scaled by mass, so direction becomes the resulting
            // velocity.
            rigidbody2D.velocity = Vector2.zero;
            rigidbody2D.AddForce(direction * rigidbody2D.mass, ForceMode2D.Impulse);
        }

        public void PushInDirection(Vector2 direction, float stunningDuration)
        {
            // The stun runs first because it stops movement, which can zero horizontal velocity.
            // Pushing afterwards keeps the push intact.
            SetStunned(stunningDuration, false);
            PushInDirection(direction);
        }

        public void Movement(float horizontalValue)
        {
            if (IsStunned)
                return;

            if (!groundHandler.IsEnabled)
                return;

            // Input is reduced to its sign, with 0 counted as right, so speed is always full or
            // half maxMovementSpeed before the ground adjustment.
            horizontalValue = lastHorizontalValue = horizontalValue < 0 ? -1 : 1;

            float horizontalSpeed = GetHorizontalSpeedConst(horizontalValue);

            // The running sound and ground track play only at exactly full speed on the ground.
            // The half-speed backpedal while aiming does not play them.
            if (IsGrounded && Mathf.Abs(horizontalSpeed) == maxMovementSpeed)
            {
                playerSounds.PlayRunning();

                if (!groundHandler.IsGroundedOnMovable)
                    EnabledTrackOnGround(true);
            }
            else
            {
                playerSounds.StopRunning();
            }

            rigidbody2D.velocity = new Vector2(horizontalSpeed, rigidbody2D.velocity.y);
        }

        public void StopMovement()
        {
            if (lastHorizontalValue == 0f)
                return;

            lastHorizontalValue = 0f;

            playerSounds.StopRunning();

            // On solid ground, or while preparing a jump, the player halts horizontally. On a
            // moving platform or in the air only the animation changes and momentum is kept.
            if (IsGrounded && !groundHandler.IsGroundedOnMovable || isPreparationForJump)
            {
                playerRenderer.SetStopRunning();
                rigidbody2D.velocity = new Vector2(0, rigidbody2D.velocity.y);
            }
            else
            {
                playerRenderer.SetRunning(0, true);
            }
        }

        /// <summary>
        /// While attacking on the ground, the facing stays fixed for aiming and moving backward
        /// runs at half speed. For example, max 8 facing right with input -1 gives -4. The result
        /// then passes through the ground handler.
        /// </summary>
        private float GetHorizontalSpeedConst(float horizontalValue)
        {
            float horizontalSpeed = maxMovementSpeed * horizontalValue;

            if (!attackSystem.IsAttacking || !IsGrounded)
            {
                FlipFaceRotation(horizontalValue);
                playerRenderer.SetRunning(horizontalValue, true);
            }
            else
            {
                if (IsRightFace)
                {
                    playerRenderer.SetRunning(horizontalValue, false);

                    if (horizontalValue < 0)
                        horizontalSpeed = maxMovementSpeed / 2 * horizontalValue;
                }
                else
                {
                    playerRenderer.SetRunning(-horizontalValue, false);

                    if (horizontalValue > 0)
                        horizontalSpeed = maxMovementSpeed / 2 * horizontalValue;
                }
            }
            return groundHandler.GetMovementSpeedOnGround(horizontalSpeed, horizontalValue);
        }

        public void MoveTowardWhile(bool facingRight, float duration, TweenCallback OnDone)
        {
            StartCoroutine(MovementTowardWhile(facingRight ? 1f : -1f, duration, OnDone));
        }

        IEnumerator MovementTowardWhile(float horizontalValue, float duration, TweenCallback OnDone)
        {


            // The duration becomes an absolute end time, and Movement is applied once per physics
            // step until then.
            duration += Time.time;

            while (duration > Time.time)
            {
                Movement(horizontalValue);
                yield return new WaitForFixedUpdate();
            }

            StopMovement();

            if (OnDone != null)
            {
                OnDone();
                // OnDone is cleared after its call, so it runs only once.
                OnDone = null;
            }
        }

        public void FlipFaceRotation()
        {
            this.playerRenderer.FlipFaceRotation();
        }

        public void LookAtTarget(Transform target)
        {
            this.playerRenderer.LookAtTarget(target);
        }

        public void SetFaceRotation(bool faceRight)
        {
            this.playerRenderer.SetFaceRotation(faceRight);
        }

        private void FlipFaceRotation(float horizontalValue)
        {
            this.playerRenderer.SetFaceRotation(horizontalValue);
        }

        public float GetPlayerFaceDirection()
        {
            return playerRenderer.IsFaceRotatedRight ? 1 : -1;
        }

        public bool IsRightFace { get => playerRenderer.IsFaceRotatedRight; }

        public void EnabledTrackOnGround(bool isEnabled)
        {
            // Returns early when there is no track or it is already in the requested state.
            if (isExistTrackOnGround == false || isEnabled == trackOnGround.isPlaying)
                return;

            if (isEnabled)
            {
                trackOnGround.Play();
            }
            else
            {
                trackOnGround.Stop();
            }
        }

        public void FallToTheGround(bool isMovablePlatform = false)
        {
            isPreparationForJump = false;
            if (IsGrounded) //При встрече с подвижной платформой будет срабатывать событие 2 раза (и будут создаваться партиклы 2 раза)
                return;

            // The landing particle is skipped on movable platforms.
            if (!isMovablePlatform && !(fallParticle is null))
            {
                fallParticle.Play();
            }

            playerSounds.PlayFallOnGround();
            IsGrounded = true;
            canDoublejump = false;
            jumpSmoke.Stop();
            jumpLight.Stop();
        }

        public void BeInTheAir()
        {
            EnabledTrackOnGround(false);
            IsGrounded = false;
            // Feeds vertical velocity to the jump animation until the player lands or is stunned.
            StartCoroutine(UpdateJumpVelocity());
        }

        public void InitCanNotWalk()
        {
        }

		public void SetGroundHandler(GroundCollisionEntity groundHandler)
		{
			this.groundHandler = groundHandler;
		}

		/// <summary>
		/// A ground jump starts at once, and DelayJump applies the force 0.1 s later and enables
		/// the double jump. In the air, one double jump is allowed. A double jump pressed 0.2 s
		/// after takeoff fires 0.25 s later, at timeForDoubleJump.
		/// </summary>
		public void Jump()
        {
            if (IsStunned)
                return;

            if (IsGrounded)
            {
                groundHandler.JumpInstantly();
                playerSounds.PlayStartJump();
                canDoublejump = false;
                Invoke("DelayJump", 0.1f);
                timeForDoubleJump = Time.time + 0.45f; // how long showed effect smoke turbo
            }
            else
            {
                if (canDoublejump)
                {
                    canDoublejump = false;

                    float deltaStartJumpTimer = timeForDoubleJump - Time.time;

                    if (deltaStartJumpTimer > 0f)
                    {
                        Invoke("DoubleJump", deltaStartJumpTimer);
                    }
                    else
                    {
                        DoubleJump();
                    }
                }
            }
        }

        void DelayJump()
        {
            // Stunned during the 0.1 s delay: the jump is dropped.
            if (IsStunned)
            {
                isPreparationForJump = false;
                return;
            }

            jumpSmoke.Play();

            // Vertical velocity is reset so the 900 force always gives the same rise. Horizontal
            // velocity is kept only while input is held.
            if (lastHorizontalValue == 0f)
            {
                rigidbody2D.velocity = new Vector2(0, 0);
            }
            else
            {
                rigidbody2D.velocity = new Vector2(rigidbody2D.velocity.x, 0);
            }

            rigidbody2D.AddForce(Vector2.up * 900);
            canDoublejump = true;
        }

        void IsJumpInAir()
        {
            isPreparationForJump = false;
        }

        void DoubleJump()
        {
            canDoublejump = false;
            jumpLight.Play();
            playerRenderer.SetTurboJump();
            // Clearing vertical velocity first makes the 1000 boost independent of whether the
            // player is rising or falling.
            rigidbody2D.velocity = new Vector2(rigidbody2D.velocity.x, 0);
            rigidbody2D.AddForce(Vector2.up * 1000);
            playerRenderer.JatFireActivate(0.4f);
        }

        IEnumerator UpdateJumpVelocity()
        {
            // Runs once per frame. Landing or a stun ends it.
            while (IsGrounded == false && IsStunned == false)
            {
                playerRenderer.SetJump(rigidbody2D.velocity.y);

                yield return null;
            }
        }
    }
}
