/*
 * Drives a boss enemy through a state machine that Update runs once ActivateBossLogic enables the
 * component. The boss advances and swings a sweeping attack whenever its cooldown lapses, retreats
 * after taking enough damage in a short window, and raises a shield at the back of its area. It
 * later chases the player or walks onto the turret platform while a movable room travels. Start
 * wires StatsSystem callbacks for damage filtering, hit reactions and death, and room-move and
 * portal-spawn events switch the boss between positioning coroutines and following the player. The
 * flags isMeleeAttack and isMoveToPosition pause Update's state logic while a coroutine owns the
 * rigidbody's velocity, and named Invoke timers end the shield and start the chase.
 */
namespace Platformer.Enemy
{
    using Background;
    using LevelLogic;
    using Platformer.Attack;
    using Stats;
    using System.Collections;
    using UI;
    using UnityEngine;
    using UnityEngine.SocialPlatforms;

    [RequireComponent(typeof(StatsSystem))]
    [RequireComponent(typeof(Rigidbody2D))]
    public class BossSpruteLogic : MonoBehaviour, ITargetForBomb, IIsDied
    {
        [SerializeField] private Animator animator;
        [SerializeField] private CircleCollider2D shieldCollider;

        [HeaderAttribute("Movement")]
        [SerializeField] private float movementSpeed;
        /// <summary>
        /// Local-x ranges (min/max) bounding the walk: areaStartFight before bossUnderTurret is
        /// set, areaRightPlatform after it, and areaLeftPlatform for positioning while the movable
        /// room moves.
        /// </summary>
        [SerializeField] private ConstraintCoord areaStartFight;
        [SerializeField] private ConstraintCoord areaLeftPlatform;
        [SerializeField] private ConstraintCoord areaRightPlatform;
        /// <summary>
        /// Parameter ids are hashed once, so each SetBool call avoids a string lookup.
        /// </summary>
        private readonly int idIsRunForward = Animator.StringToHash("IsRunForward");
        private readonly int idIsRunBack = Animator.StringToHash("IsRunBack");

        [HeaderAttribute("Fight logic components")]
        [SerializeField] private WaterPlanetMoovableDoor botDoor;
        [SerializeField] private WaterPlanetMoovableDoor topDoor;
        [SerializeField] private EnemyPortalSpawn movableRoomSpawnEnemies;
        public WaterPlanetMoovableRoom movableRoom;
        [SerializeField] private BoxCollider2D outofGroundCollider;
        [SerializeField] private WaterPlanetMoovableRoom finalRoom;

        [SerializeField] private EndlessMovePhisic movableSmallPlatform1;
        [SerializeField] private Transform movablePlatf1EndPoint;
        [SerializeField] private EndlessMovePhisic movableSmallPlatform2;
        [SerializeField] private Transform movablePlatf2EndPoint;
        [SerializeField] private EnemyFlyDronesPoolManager lightningDrones;

        [SerializeField] private AudioClip spruteSound;
        [SerializeField] private AudioClip shieldSound;
        [SerializeField] private AudioClip rangeAttackSound;

        public StatsSystem statsSystem { get; private set; }
        private Rigidbody2D rigidbody2D;
        private IUpdateLogicHandler skeletonUpdate;
        private IRendererHandler rendererHandler;
        private PlayerController playerController;
        private CameraPlatformer cameraPlatformer;
        /// <summary>
        /// Buffer for CircleCastNonAlloc, allocated with three slots in ActivateBossLogic;
        /// SecondMelee reads only the first hit.
        /// </summary>
        private RaycastHit2D[] targetsSecondMeleeAttack;
        private LogicStates stateLogic;

        private bool isMeleeAttack;
        private bool playerInMeleeArea;
        private bool isMoveToPosition;
        /// <summary>
        /// Set true once the boss passes areaRightPlatform.min, and nothing in this class sets it
        /// back to false; it selects the area bounds, the damage thresholds and how player death
        /// resets the fight.
        /// </summary>
        private bool bossUnderTurret;
        /// <summary>
        /// Damage summed while in MoveAttack; cleared by SetMoveBack or when
        /// timeRefreshDelayNoDamage passes without a new hit.
        /// </summary>
        private float takeDamageInARow;
        /// <summary>
        /// Zero until the first attack, so the first MoveAttack frame after activation starts
        /// SecondMelee at once.
        /// </summary>
        private float timeNextAttack;
        private float timeNextMoveBack;
        /// <summary>
        /// Deadline pushed 5 s ahead by each hit (4 s when retreating from the turret limit); it
        /// both expires takeDamageInARow and ends MoveBack.
        /// </summary>
        private float timeRefreshDelayNoDamage;

        private LayerMask playerLayer;
        private LayerMask groundLayer;

        [SerializeField] private float damageMeleeAttack = 50f;

        private void Awake()
        {
            this.rigidbody2D = GetComponent<Rigidbody2D>();
            this.statsSystem = GetComponent<StatsSystem>();
            // GetComponent returns null when the animator's object lacks these interfaces, so
            // later calls through them would throw.
            this.rendererHandler = this.animator.GetComponent<IRendererHandler>();
            this.skeletonUpdate = this.animator.GetComponent<IUpdateLogicHandler>();
            // "Entity" is the layer SecondMelee sweeps for the player, and "Ground" is the layer
            // the speed-boost raycast tests.
            this.playerLayer = LayerMask.GetMask("Entity");
            this.groundLayer = LayerMask.GetMask("Ground");
        }

        private void Start()
        {
            this.statsSystem.OnDied += StatsSystem_OnDied;
            this.statsSystem.OnTakeDamage += StatsSystem_OnTakeDamage;
            // Assigns the filter StatsSystem consults before damage is applied, so shield and
            // facing rules live in IsPossibilityDamage.
            this.statsSystem.IsPossibilityDamage = IsPossibilityDamage;
            this.movableRoom.OnMoveAction += MovableRoom_OnMoveAction;
            this.movableRoomSpawnEnemies.OnSpawn += FollowingForPlayer;

            this.cameraPlatformer = Camera.main.GetComponent<CameraPlatformer>();
            PlatformerUI.Instance.bossUIBar.SetParams(GetDefaultHealthColor(), this.statsSystem);
            this.playerController = PlayerController.CurrentPlayer;

            // Leaves Update idle until ActivateBossLogic sets enabled back to true.
            this.enabled = false;
        }
        private void Update()
        {
            // Runs before the early return, so skeleton logic keeps updating during attacks,
            // scripted moves and death.
            if(this.skeletonUpdate.IsRequiredUpdate())
                this.skeletonUpdate.UpdateLogic();

            // While an attack or scripted-move coroutine controls velocity, or after death, the
            // state machine must not overwrite it.
            if (this.isMeleeAttack || this.statsSystem.IsDied || this.isMoveToPosition)
                return;

            switch (this.stateLogic)
            {
                case LogicStates.MoveAttack:
                    // Crossing areaRightPlatform.min switches IsForwardLimitArea and
                    // IsBackLimitArea to the right platform's bounds and raises the retreat
                    // threshold.
                    if (!this.bossUnderTurret)
                    {
                        if(this.transform.localPosition.x > this.areaRightPlatform.min)
                        {
                            this.bossUnderTurret = true;
                        }
                    }

                    if (this.takeDamageInARow > 0f)
                    {
                        if (this.timeRefreshDelayNoDamage < Time.time)
                            this.takeDamageInARow = 0f;
                    }

                    // When the cooldown lapses, SecondMelee zeroes velocity and sets isMeleeAttack
                    // synchronously, so break skips movement this frame and later frames return
                    // early.
                    if (this.timeNextAttack < Time.time)
                    {
                        StartCoroutine(SecondMelee());
                        break;
                    }

                    if (IsForwardLimitArea())
                    {
                        // On the turret, reaching the front edge forces a retreat that the 4 s
                        // deadline limits unless further hits extend it; before the turret the
                        // boss just stands at the edge.
                        if (bossUnderTurret)
                        {
                            SetMoveBack();
                            this.timeRefreshDelayNoDamage = Time.time + 4f;
                        }
                        else
                        {
                            this.rigidbody2D.velocity = Vector2.zero;
                            this.animator.SetBool(this.idIsRunForward, false);
                        }
                    }
                    else
                    {
                        this.animator.SetBool(this.idIsRunForward, true);
                        // Advances at 70% speed while keeping vertical velocity for gravity; with
                        // movementSpeed 10 this gives 7.
                        this.rigidbody2D.velocity = new Vector2(movementSpeed * 0.7f, this.rigidbody2D.velocity.y);
                    }
                    break;

                case LogicStates.MoveBack:
                    // The retreat ends without a shield once the deadline passes; because every
                    // hit pushes it 5 s ahead, sustained damage keeps the boss retreating.
                    if (this.timeRefreshDelayNoDamage < Time.time)
                    {
                        if (this.takeDamageInARow > 0f)
                            this.takeDamageInARow = 0f;

                        this.stateLogic = LogicStates.MoveAttack;
                        this.animator.SetBool(this.idIsRunForward, true);
                        this.animator.SetBool(this.idIsRunBack, false);
                    }
                    else if (IsBackLimitArea())
                    {
                        this.rigidbody2D.velocity = Vector2.zero;
                        this.animator.SetBool(this.idIsRunBack, false);
                        // Before the turret and below 70% health, the shield has no timeout and
                        // the bottom door opens; the shield ends only through FollowToPlayerAction
                        // after a portal spawn. Otherwise it lasts 4 s, and timeNextMoveBack
                        // blocks damage-driven retreats for 8 s.
                        if (!bossUnderTurret && this.statsSystem.CurrentHealthPercent() < 0.7f)
                        {
                            this.stateLogic = LogicStates.inShield;
                            ActivateShield();
                            this.botDoor.OpenDoorInAnyCase();
                        }
                        else
                        {
                            this.stateLogic = LogicStates.inShield;
                            ActivateShield();
                            this.timeNextMoveBack = Time.time + 8f;
                            Invoke("StopShieldState", 4f);
                        }
                    }
                    else
                    {
                        this.animator.SetBool(this.idIsRunBack, true);
                        // Retreats at full speed; the boss retreats only toward -x and advances
                        // only toward +x.
                        this.rigidbody2D.velocity = new Vector2(-movementSpeed, this.rigidbody2D.velocity.y);
                    }
                    break;

                case LogicStates.FolowTarget:
                    // Once past areaRightPlatform.min the chase ends, and the boss fights from the
                    // turret platform in MoveAttack.
                    if (this.transform.localPosition.x > this.areaRightPlatform.min)
                    {
                        this.bossUnderTurret = true;
                        this.stateLogic = LogicStates.MoveAttack;
                        break;
                    }

                    // Horizontal gap to the player: negative means the player is behind, so the
                    // boss stops; under 9 it attacks; otherwise it runs at 1.5x speed. For
                    // example, a gap of 12 means a chase and a gap of 5 means AttackMelee.
                    float distanceToPlayerX = this.playerController.transform.position.x - this.transform.position.x;
                    if (distanceToPlayerX<0f)
                    {
                        this.rigidbody2D.velocity = Vector2.zero;
                        this.animator.SetBool(this.idIsRunForward, false);
                    }
                    else if(distanceToPlayerX < 9f)
                    {
                        // AttackMelee sets isMeleeAttack before its first yield, so the next frame
                        // returns early rather than starting a second attack.
                        StartCoroutine(AttackMelee());
                    }
                    else
                    {
                        this.animator.SetBool(this.idIsRunForward, true);
                        this.rigidbody2D.velocity = new Vector2(movementSpeed * 1.5f, this.rigidbody2D.velocity.y);
                    }
                    break;
            }
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            // The trigger on this object arms AttackMelee when the player enters, unless the boss
            // is shielded or dead or the player is already inside; playerInMeleeArea guards
            // against repeated enters.
            if (this.stateLogic != LogicStates.inShield && !this.playerInMeleeArea &&!this.statsSystem.IsDied && collision.CompareTag("Player"))
            {
                this.playerInMeleeArea = true;

                if (!this.isMeleeAttack)
                {
                    StartCoroutine(AttackMelee());
                }
            }
        }

        private void OnTriggerExit2D(Collider2D collision)
        {
            if (this.playerInMeleeArea && collision.CompareTag("Player"))
            {
                // Clearing this flag lets the player dodge, because AttackMelee checks it only
                // after its 1 s wind-up.
                this.playerInMeleeArea = false;
            }
        }
        public bool IsDied
        {
            get
            {
                return this.statsSystem.IsDied;
            }
        }
        public void ActivateBossLogic()
        {
            // Ignored after death, so a dead boss cannot restart the fight.
            if (this.statsSystem.IsDied)
                return;
            // The hit buffer is created here, before Update can run SecondMelee.
            this.targetsSecondMeleeAttack = new RaycastHit2D[3];
            this.stateLogic = LogicStates.MoveAttack;
            this.animator.SetBool(this.idIsRunForward, true);
            this.animator.SetBool(this.idIsRunBack, false);

            this.movableSmallPlatform1.SetActive(true);
            this.movableSmallPlatform2.SetActive(true);

            this.topDoor.CloseDoor();
            // Enabling starts Update's state machine; velocity is zeroed afterward so the boss
            // starts the fight standing still.
            this.enabled = true;
            this.rigidbody2D.velocity = Vector2.zero;

            PlatformerUI.Instance.bossUIBar.ShowBossUIBar();
            SetCameraDefaultFight();

            this.playerController.statsPlayer.StartFightWitchBoss();
            // Player death resets the arena through StatsPlayer_OnDied rather than ending the
            // fight.
            this.playerController.statsPlayer.OnDied += StatsPlayer_OnDied;
        }

        public void FollowingForPlayer()
        {
            // One-shot handler: it unsubscribes itself, and StatsPlayer_OnDied re-adds it when the
            // fight resets before the turret.
            movableRoomSpawnEnemies.OnSpawn -= FollowingForPlayer;

            this.movableSmallPlatform1.MoveToPoint(this.movablePlatf1EndPoint.position);
            this.movableSmallPlatform2.MoveToPoint(this.movablePlatf2EndPoint.position);
            // Cancels any pending 4 s shield timeout so StopShieldState cannot fire after the
            // chase begins; FollowToPlayerAction takes the boss out of the shield 1 s later.
            CancelInvoke("StopShieldState");
            Invoke("FollowToPlayerAction", 1f);
            this.SetCameraBigSize();
        }

        private void StatsPlayer_OnDied(StatsSystem obj)
        {
            // On the turret, the reset sends the room onward and widens the camera at the next
            // spawn. Before the turret, it clears the drones, rearms FollowingForPlayer, cancels a
            // pending chase and returns to MoveAttack.
            if (this.bossUnderTurret)
            {
                if (this.movableRoom.isFirstPosition)
                    this.movableRoom.MoveToNextPosition();
                this.movableRoomSpawnEnemies.OnSpawn += SetCameraSizeInRoom;
            }
            else
            {
                this.lightningDrones.DeactivateAllDrones();
                this.movableRoomSpawnEnemies.OnSpawn += FollowingForPlayer;
                CancelInvoke("FollowToPlayerAction");
                this.stateLogic = LogicStates.MoveAttack;
            }

            this.botDoor.OpenDoorInAnyCase();
            this.topDoor.OpenDoorInAnyCase();
            SetCameraDefaultFight();
        }

        private void SetCameraSizeInRoom()
        {
            // Unsubscribes first, so the camera widens only once per player death.
            this.movableRoomSpawnEnemies.OnSpawn -= SetCameraSizeInRoom;
            this.SetCameraBigSize();
        }

        private void SetCameraDefaultFight()
        {
            // Passes 12 as the first argument for the fight view; SetCameraBigSize passes 17 for
            // the wider view.
            this.cameraPlatformer.SetSizeByRatio(12.0f, 2f);
        }

        public void SetCameraBigSize()
        {
            this.cameraPlatformer.SetSizeByRatio(17.0f, 2f);
        }

        public void FriendSaved()
        {
            LoadPlatformer.SwitchSceneToSaveFrien(FenveFen.Scenes.WaterPlanet_Final);
        }

        private bool IsTakeAlotDamageInARow()
        {
            // On the turret a retreat needs more than 15% of max health in one window. Before it,
            // any hit below 60% health qualifies; otherwise more than 8% does. With MaxHealth
            // 1000, these are over 150 damage and over 80 damage.
            if (bossUnderTurret)
            {
                return this.takeDamageInARow / this.statsSystem.MaxHealth > 0.15f;
            }

            if (this.statsSystem.CurrentHealthPercent() < 0.6f)
                return true;
            return this.takeDamageInARow / this.statsSystem.MaxHealth > 0.08f;
        }

        public bool IsPossibilityDamage(IUniqueAttack weaponEffect)
        {
            // A shielded boss takes no damage at all.
            if (this.stateLogic == LogicStates.inShield)
                return false;

            // A non-null weaponEffect is refused while the player stands left of the boss; attacks
            // passing null skip this check.
            if (weaponEffect != null && this.PlayerBehindBack())
            {
                return false;
            }
            // Otherwise damage lands only while the boss's renderer reports itself visible.
            return this.rendererHandler.IsVisible;
        }

        //Events logic

        private void StatsSystem_OnTakeDamage(StatsSystem.DamageEventHandler damageEventHandler)
        {
            // The hit flash plays even during scripted moves; only the bookkeeping below is
            // skipped then.
            this.rendererHandler.ShowFlashHit();
            if (this.isMoveToPosition)
                return;

            if (this.stateLogic == LogicStates.MoveAttack)
            {
                this.takeDamageInARow += damageEventHandler.damageTaken;
                // A retreat is blocked within 8 s of a timed shield and during an attack, even if
                // the damage threshold is crossed.
                if (this.timeNextMoveBack < Time.time && !isMeleeAttack && IsTakeAlotDamageInARow())
                {
                    SetMoveBack();
                }
            }

            // Every counted hit extends the deadline, which delays the reset of the damage sum and
            // prolongs MoveBack.
            this.timeRefreshDelayNoDamage = Time.time + 5f;
        }

        private void SetMoveBack()
        {
            // The sum is cleared so damage from before the retreat cannot trigger another one.
            takeDamageInARow = 0f;

            if (!bossUnderTurret)
                this.lightningDrones.ActivateDrone(UnityEngine.Random.Range(3, 5), true);

            this.stateLogic = LogicStates.MoveBack;
            this.animator.SetBool(this.idIsRunForward, false);
            this.animator.SetBool(this.idIsRunBack, true);
        }

        private void StatsSystem_OnDied(StatsSystem statsSystem)
        {
            // Stops attack and move coroutines so none can change velocity or the animator after
            // death.
            StopAllCoroutines();

            StartCoroutine(ShowDeathBoss());

            // Kinematic mode stops physics forces from moving the corpse.
            this.rigidbody2D.isKinematic = true;
            this.lightningDrones.DeactivateAllDrones(false, 0.4f);
            PlatformerUI.Instance.bossUIBar.HideBossUIBar();
            LoadPlatformer.SetFinalPlanet(SpaceMap.ProgresStates.WaterPlanet);
            PlayerController.CurrentPlayer.playerSounds.PlayJoyful();
            this.botDoor.OpenDoorInAnyCase();

            // Achievement progress is reported only when signed in, and both callbacks ignore the
            // result.
            if (GooglePlayGamesManager.IsAuthed())
            {
                Social.ReportProgress("ACHIEVEMENT_ID_PLACEHOLDER_1", 100.0d, success => { });
                Social.ReportProgress("ACHIEVEMENT_ID_PLACEHOLDER_2", 0.0d, success => { });
            }
        }

        private bool PlayerBehindBack()
        {
            // A negative x difference means the player is to the left of the boss.
            return (playerController.transform.position.x - this.transform.position.x) < 0f;
        }

        /// <summary>
        /// A 6 s sequence: the death animation plays, then the camera goes to the boss and the UI
        /// hides; it pans to the final room, moves it, and after 3 s restores the camera and UI.
        /// </summary>
        private IEnumerator ShowDeathBoss()
        {
            this.animator.SetBool("IsDie", true);
            yield return new WaitForSeconds(1.0f);
            cameraPlatformer.SetTarget(transform);
            PlatformerUI.Instance.HideUI(true);
            yield return new WaitForSeconds(1.0f);
            cameraPlatformer.SetTarget(this.finalRoom.transform);
            yield return new WaitForSeconds(1.0f);
            this.finalRoom.MoveToNextPosition(true);
            yield return new WaitForSeconds(3.0f);
            cameraPlatformer.SetSizeDefault();
            cameraPlatformer.SetTargetPlayer();
            cameraPlatformer.UnlockDirection();
            PlatformerUI.Instance.HideUI(false);
        }

        /// <summary>
        /// Wind-up of 1 s, then damage lands only if the player is still inside the trigger. A 1.2
        /// s recovery follows, and Update stays paused for the full 2.2 s.
        /// </summary>
        private IEnumerator AttackMelee()
        {
            this.isMeleeAttack = true;
            this.rigidbody2D.velocity = Vector2.zero;
            this.animator.SetBool(this.idIsRunForward, false);
            this.animator.SetBool(this.idIsRunBack, false);
            this.animator.SetTrigger("BasicAttack");

            // The voice clip plays on about 40% of attacks.
            if (UnityEngine.Random.value < 0.4f)
                AudioPlatformer.Instance.PlaySoundShortAtPoint(spruteSound, AudioPlatformer.AudioGroups.Effect, this.transform.position);

            yield return new WaitForSeconds(1.0f);
            this.cameraPlatformer.ShakeExplosion(this.transform.position, 2f);
            if (this.playerInMeleeArea)
            {
                this.playerController.statsPlayer.TakeDamage(this.damageMeleeAttack, null);
                // Push is fixed at (14, 9) for 0.5, regardless of distance.
                this.playerController.PushInDirection(new Vector2(14f, 9f), 0.5f);
                this.playerController.playerSounds.PlayTakeDamage();
            }
            yield return new WaitForSeconds(1.2f);
            this.isMeleeAttack = false;
            // Resumes the run animation that matches whatever state was set during the attack.
            switch (this.stateLogic)
            {
                case LogicStates.MoveAttack:
                case LogicStates.FolowTarget:
                    this.animator.SetBool(this.idIsRunForward, true);
                    break;
                case LogicStates.MoveBack:
                    this.animator.SetBool(this.idIsRunBack, true);
                    break;
            }
            // Sets the cooldown that MoveAttack checks before starting SecondMelee.
            this.timeNextAttack = Time.time + 3f;
        }

        private IEnumerator SecondMelee()
        {
            this.isMeleeAttack = true;
            this.rigidbody2D.velocity = Vector2.zero;
            this.animator.SetBool(this.idIsRunForward, false);
            this.animator.SetBool(this.idIsRunBack, false);
            this.animator.SetTrigger("SecondAttack");

            if (UnityEngine.Random.value < 0.4f)
                AudioPlatformer.Instance.PlaySoundShort(spruteSound, AudioPlatformer.AudioGroups.Effect, 0.8f);

            yield return new WaitForSeconds(1.0f);
            // Sweeps a circle of radius 4.5 for 18 units toward +x on the Entity layer; any hit
            // counts as striking the player.
            if(Physics2D.CircleCastNonAlloc(this.transform.position, 4.5f, Vector2.right, targetsSecondMeleeAttack, 18f, this.playerLayer) > 0)
            {
                this.playerController.statsPlayer.TakeDamage(this.damageMeleeAttack, null);
                // Push falls off with sweep distance: a hit at 0 gives x 22, and a hit at 18 gives
                // x 4.
                this.playerController.PushInDirection(new Vector2(22f - targetsSecondMeleeAttack[0].distance, 10f), 0.5f);
                this.playerController.playerSounds.PlayTakeDamage();
            }
            yield return new WaitForSeconds(1.2f);
            this.isMeleeAttack = false;
            switch (this.stateLogic)
            {
                case LogicStates.MoveAttack:
                case LogicStates.FolowTarget:
                    this.animator.SetBool(this.idIsRunForward, true);
                    break;
                case LogicStates.MoveBack:
                    this.animator.SetBool(this.idIsRunBack, true);
                    break;
            }
            this.timeNextAttack = Time.time + 3f;
        }

        private void ActivateShield()
        {
            this.rigidbody2D.velocity = Vector2.zero;
            SetShieldActive(true);
            AudioPlatformer.Instance.PlaySoundShort(shieldSound, AudioPlatformer.AudioGroups.Effect, 0.8f);
            // The grey bar marks the shielded state; GetDefaultHealthColor restores it.
            PlatformerUI.Instance.bossUIBar.SetHealthColor(new Color32(165,165,165,255));
        }

        private void SetShieldActive(bool isActive)
        {
            this.animator.SetBool("IsShield", isActive);
            // The shield collider switches on and off together with the shield animation.
            this.shieldCollider.enabled = isActive;
        }

        /// <summary>
        /// Called by name through Invoke and CancelInvoke, so renaming the method breaks those
        /// strings.
        /// </summary>
        private void StopShieldState()
        {
            this.stateLogic = LogicStates.MoveAttack;
            SetShieldActive(false);
            PlatformerUI.Instance.bossUIBar.SetHealthColor(GetDefaultHealthColor());
            this.animator.SetBool(this.idIsRunForward, true);
            this.botDoor.CloseDoor();
        }

        private void FollowToPlayerAction()
        {
            // Cancels the pending timeout so it cannot later drop the boss from FolowTarget back
            // into MoveAttack.
            CancelInvoke("StopShieldState");
            this.stateLogic = LogicStates.FolowTarget;
            SetShieldActive(false);
            PlatformerUI.Instance.bossUIBar.SetHealthColor(GetDefaultHealthColor());
            this.animator.SetBool(this.idIsRunForward, true);
            this.botDoor.CloseDoor();
        }

        private bool IsForwardLimitArea()
        {
            if (this.bossUnderTurret)
            {
                // The forward limit uses the right platform's max on the turret and
                // areaStartFight's max before it.
                return this.transform.localPosition.x > this.areaRightPlatform.max;
            }
            return this.transform.localPosition.x > this.areaStartFight.max;
        }

        private bool IsBackLimitArea()
        {
            if (this.bossUnderTurret)
            {
                return this.transform.localPosition.x < this.areaRightPlatform.min;
            }
            return this.transform.localPosition.x < this.areaStartFight.min;
        }

        public void MovePlatformOutOfTurret()
        {
            // If the boss is outside the left platform's range, it walks to the turret; if already
            // on the turret, it sends the room onward from its first position. When
            // IsCloserMaxBound holds with -2, it backs up to the left platform's max; otherwise it
            // walks to the turret.
            if (this.areaLeftPlatform.IsOutOfLimits(this.transform.localPosition.x))
            {
                if (!bossUnderTurret)
                    StartCoroutine(MoveToPositionOnTurret());
                else if(this.movableRoom.isFirstPosition)
                    this.movableRoom.MoveToNextPosition(true);
            }
            else if (this.areaLeftPlatform.IsCloserMaxBound(this.transform.localPosition.x, -2f))
            {
                StartCoroutine(MoveToPositionX(this.areaLeftPlatform.max));
            }
            else
            {
                StartCoroutine(MoveToPositionOnTurret());
            }
        }

        private bool IsPlayerOnDifferentPlane()
        {
            // The player counts as on another level when more than 6 units away vertically.
            return Mathf.Abs(this.transform.position.y - playerController.transform.position.y) > 6f;
        }

        private void MovableRoom_OnMoveAction(bool isMoveDone, SwipeController.SwipeDirection direction)
        {
            // Finishing a left move enables outofGroundCollider. Finishing a right move before the
            // turret releases isMoveToPosition so Update resumes.
            if (isMoveDone)
            {
                if (direction == SwipeController.SwipeDirection.Left)
                {
                    this.outofGroundCollider.enabled = true;
                }else if (direction == SwipeController.SwipeDirection.Right && !bossUnderTurret)
                {
                    this.isMoveToPosition = false;
                }
            }
            else if (!this.bossUnderTurret && direction == SwipeController.SwipeDirection.Left)
            {
                // When a left move is not yet done and the boss is past the left platform's max,
                // it backs onto the platform.
                if(this.transform.localPosition.x > this.areaLeftPlatform.max)
                    StartCoroutine(MoveToPositionX(this.areaLeftPlatform.max));
            }
            else if (direction == SwipeController.SwipeDirection.Right)
            {
                // Right move not yet done: left of the platform, the boss runs forward onto it;
                // between the platforms, Update's logic is frozen with idle animations until the
                // move finishes.
                this.outofGroundCollider.enabled = false;
                if (!this.bossUnderTurret)
                {
                    if (this.transform.localPosition.x < this.areaLeftPlatform.min)
                        StartCoroutine(MoveToPositionX(this.areaLeftPlatform.min, true));
                    else if(this.transform.localPosition.x < this.areaRightPlatform.min)
                    {
                        this.isMoveToPosition = true;
                        this.animator.SetBool(this.idIsRunForward, false);
                        this.animator.SetBool(this.idIsRunBack, false);
                    }
                }
            }
        }

        private float GetVelocityXForMoveToPosition()
        {
            // Before the turret, while the room moves and the ground within 20 units below is
            // tagged Movable, speed rises 1.5x; for example, 10 becomes 15.
            if (!this.bossUnderTurret && movableRoom.isMoovingNow)
            {
                var groundHit = Physics2D.Raycast(this.transform.position, Vector2.down, 20f, groundLayer);
                if (groundHit && groundHit.collider.CompareTag("Movable"))
                    return movementSpeed * 1.5f;
            }

            return movementSpeed;
        }

        private IEnumerator MoveToPositionX(float positionX, bool isForward = false)
        {
            // Holding this flag stops Update from overwriting velocity; it is cleared after the
            // loop, including when the target is already passed and the loop never runs.
            this.isMoveToPosition = true;

            this.animator.SetBool(this.idIsRunForward, isForward);
            this.animator.SetBool(this.idIsRunBack, !isForward);

            if (isForward)
            {
                while (this.transform.localPosition.x < positionX)
                {
                    this.rigidbody2D.velocity = new Vector2(GetVelocityXForMoveToPosition(), this.rigidbody2D.velocity.y);
                    // Velocity is set once per physics step until local x crosses positionX.
                    yield return new WaitForFixedUpdate();
                }
                this.animator.SetBool(this.idIsRunForward, false);
            }
            else
            {
                while (this.transform.localPosition.x > positionX)
                {
                    this.rigidbody2D.velocity = new Vector2(-GetVelocityXForMoveToPosition(), this.rigidbody2D.velocity.y);
                    yield return new WaitForFixedUpdate();
                }
                this.animator.SetBool(this.idIsRunBack, false);
            }
            this.rigidbody2D.velocity = Vector2.zero;

            this.isMoveToPosition = false;
        }

        private IEnumerator MoveToPositionOnTurret()
        {
            // Yielding the nested enumerator makes Unity run it to completion before the lines
            // below.
            yield return MoveToPositionX(this.areaRightPlatform.min, true);

            this.bossUnderTurret = true;
            this.stateLogic = LogicStates.MoveAttack;
            if (this.movableRoom.isFirstPosition)
                this.movableRoom.MoveToNextPosition(true);
        }

        private Color GetDefaultHealthColor()
        {
            // The normal bar colour, restored whenever the shield drops.
            return new Color32(153, 77, 193, 255);
        }

        public Vector3 GetPositionForAttack()
        {
            // The aim point sits one unit above the boss's pivot.
            return this.transform.position + Vector3.up;
        }

        private enum LogicStates
        {
            /// <summary>
            /// stateLogic holds WaitTarget by default, and Update's switch has no case for it,
            /// until ActivateBossLogic sets MoveAttack.
            /// </summary>
            WaitTarget,
            MoveAttack,
            MoveBack,
            FolowTarget,
            inShield
        }
    }
}
