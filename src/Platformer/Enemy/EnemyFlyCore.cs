/*
 * Base for flying enemies that chase a target, which is the current player by default, and fire at
 * it. When the player enters the anger zone trigger, the state goes from SearchTarget to
 * AttackTarget and the zone grows. UpdateLogic then faces the target and calls Attack every
 * fireRate seconds, and UpdatePhisic runs the subclass Movement. When the player leaves, the enemy
 * tweens back to its origin and the state resets. Updates run only while the enemy is visible and
 * not stunned. Pooled instances start hidden, skip the damage hooks and trigger reactions, and
 * hide again after death.
 */
using UnityEngine;
using DG.Tweening;

namespace Platformer.Enemy
{
    [RequireComponent(typeof(CircleCollider2D))]
    [RequireComponent(typeof(Rigidbody2D))]
    [RequireComponent(typeof(StatsSystem))]
    public abstract class EnemyFlyCore : EnemyCore
    {
        
        [Header("Movable")]
        [SerializeField]
        protected bool inPool;
        [SerializeField]
        protected Vector2 safetyOffset;
        [SerializeField]
        protected bool randomOffset;

        [Header("Attack")]
        [SerializeField]
        protected Transform weaponTran;
        public float fireRate = 0.5f;

        protected Platformer.Stats.PopupTextOnEntity popupTextOnEntity;
            protected Transform target;
            protected CircleCollider2D cirleCollider2D;
            protected AudioSource mainAudioSource;

            protected bool isActive;
            /// <summary>
            /// isFirstAttack keeps full speed until the first time the enemy reaches its hover
            /// point; GetSpeed uses 60% afterwards.
            /// </summary>
            protected bool isMove=true, isFirstAttack = true;
            protected bool isTargetPlayer;
            protected float timeNextFire;
            protected Vector3 originPosition;
        

        #region UnityFunc
        protected void Awake ()
		{
            rigidbody2D = GetComponent<Rigidbody2D> ();
            cirleCollider2D = GetComponent<CircleCollider2D> ();
			statsSystem = GetComponent<StatsSystem> ();
			mainAudioSource = GetComponent <AudioSource> ();
            popupTextOnEntity = GetComponent<Platformer.Stats.PopupTextOnEntity>();
            // Taken from the animator's object; SetFacing, Activate and GetMovementDirection all
            // depend on it.
            rendererHandler = animator.GetComponent<IRendererHandler>();
            // A pooled instance starts with isAlive false and hidden, and its default anger zone
            // size is not recorded here.
            isAlive = !inPool;
            if(isAlive){
                defaultSizeAngerZone = colliderAngerZone.size;
            }else{
                gameObject.SetActive (false);
            }
		}

		protected void Start ()
		{
			statsSystem.OnDied += OnDied;
			statsSystem.OnPostDied += OnPostDied;
			// Only non-pooled enemies get the damage reaction and the visibility-based damage
			// gate.
			if (!inPool) {
				statsSystem.OnTakeDamage += OnTakeDamage;
				statsSystem.IsPossibilityDamage = IsPossibilityDamage;
			}

            // Falls back to the player unless SetTarget ran before Start.
            if (!target) {
                SetTargetPlayer ();
            }
            // Adds a one-time random shift of −1.5 to 1.5 on x and −1.5 to 1 on y.
            if (randomOffset) {
                safetyOffset.x += Random.Range (-1.5f, 1.5f);
                safetyOffset.y += Random.Range (-1.5f, 1f);
            }
            // Return point for OnTriggerExit2D; Activate with a position overwrites it.
            originPosition = transform.position;
            SetPopupTextRotation();

		}

        protected void OnTriggerEnter2D(Collider2D collision)
		{
			if(inPool || statsSystem.IsDied)
				return;
            if(stateLogic == EnemyStateLogic.SearchTarget)
                if( collision.CompareTag("Player") ) {
                    stateLogic = EnemyStateLogic.AttackTarget;

					colliderAngerZone.size = colliderAngerZone.size * multiplSizeAngerZone;
                    ShowAttention ();
					// The first shot after aggro waits 1.5 s; later shots follow fireRate.
					timeNextFire = Time.time + 1.5f;
					BecameVisible ();
					// Any exception from the settings check or from playback is swallowed.
					try{
						if( GameSettings.IsSoundsEnabled())
							mainAudioSource.Play ();
					}catch{
					}
				}
        }

		protected void OnTriggerExit2D(Collider2D collision)
		{
			// Exits are ignored while stunned, pooled, dead, or not yet aggroed.
			if (IsStunned || inPool || statsSystem.IsDied || stateLogic == EnemyStateLogic.SearchTarget)
				return;
			if (collision.CompareTag ("Player")) {
                // DOTween moves the body back to its origin over 3 s; OnDied kills this tween.
                rigidbody2D.DOMove(originPosition, 3f);
				stateLogic = EnemyStateLogic.SearchTarget;
				colliderAngerZone.size = defaultSizeAngerZone;
				HideAttention ();
			}
		}
        #endregion

        #region  EnemyMovable
			protected abstract void Movement();
		#endregion

        #region  IUpdatePhisicHandler
		/// <summary>
		/// A non-pooled enemy always pauses while the player has no control. A pooled one pauses
		/// only when its target is the player. IsPlayerHasNoControll also zeroes the velocity and
		/// clears isMove.
		/// </summary>
		public override void UpdateLogic()
		{
			if (inPool) {
				if (isTargetPlayer && IsPlayerHasNoControll ()) {
					return;
				}
			}else if (IsPlayerHasNoControll ()) {
					return;
			}

			// The angle with Vector2.down is 0 when the target is straight below, 90 when it is
			// level, and 180 when it is above.
			Vector2 direction = target.transform.position - transform.position;
			SetFacing (direction);

			// Set again on each logic tick, since IsPlayerHasNoControll may have cleared it.
			isMove = true;
			if (stateLogic == EnemyStateLogic.AttackTarget && timeNextFire < Time.time) {
				Attack (Vector2.Angle (direction, Vector2.down));
				timeNextFire = Time.time + fireRate;
			}
		}
        public override bool IsRequiredUpdate()
		{
			return isActive && !IsStunned;
		}
		public override void UpdatePhisic()
		{
			if (stateLogic == EnemyStateLogic.AttackTarget || stateLogic == EnemyStateLogic.MoveToTarget)
                if(isMove)
				    Movement ();
		}
        #endregion

        public bool IsPossibilityDamage(Platformer.Attack.IUniqueAttack weaponEffect){
            return isActive;
        }
		protected void OnTakeDamage (StatsSystem.DamageEventHandler damageEventHandler)
		{
            if(damageEventHandler.isLatestDamageTaken)
                return;

			// A hit while searching also aggroes the enemy and grows the zone. Unlike a trigger
			// enter, it shows no label and sets no first-shot delay.
			if (stateLogic == EnemyStateLogic.SearchTarget){
				stateLogic = EnemyStateLogic.AttackTarget;

				colliderAngerZone.size = colliderAngerZone.size * multiplSizeAngerZone;
			}
		}

        #region Die
        protected virtual void OnDied(StatsSystem statsSystem)
        {
			stateLogic = EnemyStateLogic.Deactivated;
			// Stops the return tween so the body is not moved after death.
			rigidbody2D.DOKill(false);
			rigidbody2D.velocity = Vector2.zero;
			cirleCollider2D.enabled = false;
            // Clears any stun, so the gravity and stun effect do not carry over to reuse.
            CancelStunning ();
            SetDieAnimation (true);
			if (!inPool) {
				Camera.main.GetComponent<CameraPlatformer>().ShakeExplosion(transform.position, 1.5f);
			}
        }
        /// <summary>
        /// Runs after OnDied. A pooled instance is hidden here so the pool can reuse it.
        /// </summary>
        protected void OnPostDied(StatsSystem statsSystem)
        {
            isAlive = false;
            if(inPool)
                gameObject.SetActive(false);
        }
        #endregion

        #region IVisibleHandler
			public override void BecameInvisible(){
                isActive = false;
			}
			public override void BecameVisible(){
                isActive = true;
			}
		#endregion

		#region IElementInPool logic
        /// <summary>
        /// Without isAgression, stateLogic keeps whatever value it had before activation.
        /// </summary>
        public override void Activate(bool isAgression = false)
        {
			isAlive = true;
			gameObject.SetActive(true);
			cirleCollider2D.enabled = true;
            SetDieAnimation(false);
            isFirstAttack = true;

            if (isAgression) {
				stateLogic = EnemyStateLogic.AttackTarget;
			}
            rendererHandler.OnActiveEntity ();            
        }
        public override void Activate(Vector3 spawnPosition, bool isAgression = false)
        {
            Activate(isAgression);
            // statsSystem.Spawn places the body first, so the origin is read from the new
            // position.
            statsSystem.Spawn(true, spawnPosition);
            originPosition = transform.position;
        }
        public override void Deactivate()
        {
            // Deactivation kills through the stats system, so OnDied and OnPostDied run as on a
            // normal death.
            statsSystem.KillSelf();
        }
        #endregion

        #region IStunningHandller
			public override void SetStunned(bool changeIsKinematic = true)
			{
				if (IsStunned)
					return;
                
				IsStunned = true;
				rigidbody2D.velocity = Vector2.zero;
				// Velocity is zeroed and gravity is switched on, so a stunned flyer drops;
				// CancelStunning restores zero gravity.
				rigidbody2D.gravityScale = 3f;
			}
            public override void CancelStunning()
			{
				if (IsStunned) {
                    IsStunned = false;
					rigidbody2D.gravityScale = 0f;
										
					// Cancels the timed release scheduled by SetStunned(duration), in case the
					// stun ends early.
					CancelInvoke("CancelStunning");
					if (stunnedEffect.activeSelf)
						stunnedEffect.SetActive (false);
				}
			}
            public override void ShowStunnedEffect()
			{
				stunnedEffect.SetActive (true);
			}
		#endregion

        #region IElemInScenarioHandler
			public override Vector3 GetPositionForAttack()
			{
				return transform.position;
			}
		#endregion

        public void SetTarget(Transform target)
        {
            this.target = target;

        }
        public override void SetDieAnimation(bool isDie)
		{
			animator.SetBool("IsDie", isDie);
		}

        protected void SetFacing(Vector2 direction)
        {
			// Flips only when facing away from the target, for example facing right while the
			// target is to the left (x < 0).
			if (rendererHandler.IsRotatedRight) {
                if(direction.x < 0f){
					rendererHandler.FlipFaceRotate ();
                    SetPopupTextRotation();
                }
            }else if( direction.x >0  ){
                rendererHandler.FlipFaceRotate ();
                SetPopupTextRotation();
            }
        }
        protected void SetPopupTextRotation()
        {
            if(popupTextOnEntity)
                popupTextOnEntity.FlipText(!rendererHandler.IsRotatedRight);
        }
        /// <summary>
        /// Only aims the weapon, rotating it by −angle on z; subclasses add the shot itself.
        /// </summary>
        protected virtual void Attack(float angle) {
            weaponTran.localEulerAngles = new Vector3 (0, 0, -angle);
        }
        protected void SetTargetPlayer()
        {
            isTargetPlayer = true;
            target = PlayerController.CurrentPlayer.transform;
        }
        protected bool IsPlayerHasNoControll()
        {
            if (PlayerController.CurrentPlayer.PlayerHasNoControl()) {

                if (rigidbody2D.velocity != Vector2.zero) {
                    rigidbody2D.velocity = Vector2.zero;
                }

                isMove = false;
                return true;
            }
            return false;
        }
        protected float GetSpeed()
        {
            // With movementSpeed 3, the first approach moves at 3 and later ones at 1.8.
            return isFirstAttack ? movementSpeed : movementSpeed * 0.6f;
        }
        protected Vector3 GetMovementDirection()
        {
            Vector3 targetPosWithOffset = target.transform.position;
			// The x offset is subtracted when facing right; for example, a target at x 10 with
			// offset 2 gives a hover x of 8.
			targetPosWithOffset.x += rendererHandler.IsRotatedRight ? - safetyOffset.x :  safetyOffset.x;
			targetPosWithOffset.y += safetyOffset.y;

            return targetPosWithOffset - transform.position;
        }
    }
}
