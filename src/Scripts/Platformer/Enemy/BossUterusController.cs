/*
 * Runs a two-phase boss that switches between flying and walking, guided by timers and by the
 * damage it takes. In the air it has zero gravity and wanders inside limitsInAir. When the egg
 * timer fires, it sinks until it touches Ground, lands and runs the SpawnEggs coroutine. On the
 * ground it turns toward the player, walks, and makes a melee attack while the player is in its
 * trigger. Taking more than 8% of max health within 4-second gaps sends it back into the air, and
 * below 30% health it stays grounded for good. On death it walks to diePosition, drops the cocoon
 * and switches to the final comic scene.
 */
using DG.Tweening;
using Platformer.LevelLogic;
using Platformer.Stats;
using Spine.Unity;
using System.Collections;
using UnityEngine;

namespace Platformer.Enemy
{
    /// <summary>
    /// Boss for the jungle fight. It uses the required AudioSource for its looping air idle sound,
    /// the StatsSystem for health and the Rigidbody2D for all movement.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    [RequireComponent(typeof(StatsSystem))]
    [RequireComponent(typeof(Rigidbody2D))]
    public class BossUterusController : MonoBehaviour, ITargetForBomb, IIsDied
    {
        [SerializeField]
        private Animator animator;
        [SerializeField]
        private Transform bodyTransform;
        [SerializeField]
        private Transform minimalCmeraForFight;
        [SerializeField]
        private Transform diePosition;
        [SerializeField]
        private Transform cleshEggStartPosition;
        [SerializeField]
        private EnemySpawner cleshSpawn;
        [SerializeField]
        private PoolManager cleshEggsPool;
        [SerializeField]
        private CircleCollider2D[] ignorePlayerColliders;

        [SerializeField]
        private MoveToPointThis secondPilone;

        [Header("Logic in Air")]
        [SerializeField]
        private ConstraintCoord2D limitsInAir;
        [SerializeField]
        private float movementSpeedInAir;
        [SerializeField]
        private float heightGround;
        [SerializeField]
        private Vector2 directionMovement;

        [Header("Logic on Ground")]
        [SerializeField]
        private float movementSpeedOnGround;

        [Header("Final")]
        [SerializeField]
        private Transform cocoonTran;
        [SerializeField]
        private Transform cocoonStringTran;
        [SerializeField]
        private AudioClip dropCocoonSound;
        [SerializeField]
        private ParticleSystem fallingLeaves;

        [Header("Sounds")]
        [SerializeField]
        private AudioClip attackSound;
        [SerializeField]
        private AudioClip voiceUpAirSound;
        [SerializeField]
        private AudioClip voiceOnDieSound;
        [SerializeField]
        private AudioClip voidIdleSound;
        [SerializeField]
        private AudioClip spawnEggSound;

        private StatsSystem statsSystem;
        private Rigidbody2D rigidbody2D;
        private CameraPlatformer cameraPlatformer;
        private PlayerController playerController;
        private AudioSource idleSoundSource;

        private IRendererHandler rendererHandler;
        private IUpdateLogicHandler skeletonUpdate;

        /// <summary>
        /// Limits turning toward the player while walking to once every 1.5 seconds; CanNowFlip
        /// resets it.
        /// </summary>
        private bool isCanFlip = true;
        /// <summary>
        /// Deadline for a random horizontal reversal in the air. It is pushed back 2 to 4 seconds
        /// whenever a bound or a reversal changes direction.
        /// </summary>
        private float timeNextChangeDirection;
        private float timeNextSpawnEggs;
        /// <summary>
        /// Damage summed while grounded. It is cleared 4 seconds after the most recent hit or when
        /// it lifts the boss into the air.
        /// </summary>
        private float takeDamageInARow;

        private float timeNextMeleeAttack;
        private bool isAttacking;
        /// <summary>
        /// Starts true, but the backing field is set directly, so the animator bool and idle sound
        /// are not touched until the setter first runs.
        /// </summary>
        private bool inAir = true;
        /// <summary>
        /// Set when an egg cycle begins. In the air it makes the boss sink; on the ground it blocks
        /// movement and attacks until SpawnEggs finishes.
        /// </summary>
        private bool isSpawnEggs;
        private bool isPlayerInMeleeArea;
        private bool isLowHealth;

        private void Awake()
        {
            statsSystem = GetComponent<StatsSystem>();
            rigidbody2D = GetComponent<Rigidbody2D>();
            playerController = PlayerController.CurrentPlayer;
            cameraPlatformer = Camera.main.GetComponent<CameraPlatformer>();
            rendererHandler = animator.GetComponent<IRendererHandler>();
            skeletonUpdate = animator.GetComponent<IUpdateLogicHandler>();
            idleSoundSource = GetComponent<AudioSource>();
        }

        /// <summary>
        /// Subscribes before hiding the object, so the handlers are already attached when
        /// DelayActivateFight shows it again. Start does not run a second time after that.
        /// </summary>
        private void Start()
        {
            statsSystem.OnTakeDamage += StatsSystem_OnTakeDamage;
            statsSystem.OnDied += StatsSystem_OnDied;

            gameObject.SetActive(false);
        }

        private void Update()
        {
            // The skeleton is ticked before the death check so the death animation keeps updating
            // after the boss dies.
            if (skeletonUpdate.IsRequiredUpdate())
            {
                skeletonUpdate.UpdateLogic();
            }

            if (statsSystem.IsDied)
            {
                return;
            }

            if (isAttacking)
            {
                return;
            }

            // When the egg timer fires, a grounded boss spawns eggs right away. An airborne boss
            // only plays a sound; isSpawnEggs then makes it descend, and OnCollisionEnter2D starts
            // the spawn after landing.
            if (timeNextSpawnEggs < Time.time)
            {
                isSpawnEggs = true;
                RefreshTimeNextSpawnEggs();

                if (InAir)
                {
                    AudioPlatformer.Instance.PlaySoundShortAtPoint(voidIdleSound, AudioPlatformer.AudioGroups.Effect, gameObject, 1f);
                }
                else
                {
                    StartCoroutine("SpawnEggs");
                }

                return;
            }

            if (InAir)
            {
                MoveInAir();
            }
            else
            {
                if (isSpawnEggs)
                {
                    return;
                }

                // Melee has a 4-second cooldown. The boss faces the player, stops and triggers the
                // animation, then AfterBasicAttack checks for a hit 0.4 seconds later.
                if (timeNextMeleeAttack < Time.time && isPlayerInMeleeArea)
                {
                    timeNextMeleeAttack = Time.time + 4f;
                    isAttacking = true;
                    SetFacingByTarget(playerController.transform.position);
                    rigidbody2D.velocity = Vector2.zero;
                    animator.SetTrigger("BasicAttackTrig");
                    Invoke("AfterBasicAttack", 0.4f);
                    AudioPlatformer.Instance.PlaySoundShort(attackSound, AudioPlatformer.AudioGroups.Effect);
                }
                else
                {
                    MoveOnGround();
                }
            }
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            // Landing counts only during an egg descent. Ground contact at other times leaves the
            // boss airborne, and gravity 2 makes it fall normally from then on.
            if (InAir && isSpawnEggs && collision.gameObject.CompareTag("Ground"))
            {
                InAir = false;
                rigidbody2D.gravityScale = 2f;
                StartCoroutine("SpawnEggs");
            }
        }

        /// <summary>
        /// Tracks whether the player is inside the melee trigger. The early return makes repeated
        /// enters with the flag already set do nothing.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (isPlayerInMeleeArea)
            {
                return;
            }

            if (collision.CompareTag("Player"))
            {
                isPlayerInMeleeArea = true;
            }
        }

        private void OnTriggerExit2D(Collider2D collision)
        {
            if (isPlayerInMeleeArea == false)
            {
                return;
            }

            if (collision.CompareTag("Player"))
            {
                isPlayerInMeleeArea = false;
            }
        }

        private bool IsLowHealth
        {
            get
            {
                return isLowHealth;
            }
            set
            {
                isLowHealth = value;
                animator.SetBool("IsLowHealth", value);
            }
        }

        /// <summary>
        /// Keeps the animator's InAir bool and the looping idle sound in step with the phase: the
        /// sound plays in the air and stops on the ground.
        /// </summary>
        private bool InAir
        {
            get
            {
                return inAir;
            }
            set
            {
                inAir = value;
                animator.SetBool("InAir", value);
                if (value)
                {
                    idleSoundSource.Play();
                }
                else
                {
                    idleSoundSource.Stop();
                }
            }
        }

        public bool IsDied => statsSystem.IsDied;

        /// <summary>
        /// The fight begins 3 seconds later, in DelayActivateFight.
        /// </summary>
        public void ActivateFIght()
        {
            Invoke("DelayActivateFight", 3f);
        }

        /// <summary>
        /// Shows the boss and schedules the first egg cycle 2 seconds out. It also sets up the
        /// camera, joystick angle, player state, green boss bar, second pylon and collider ignoring
        /// for the fight.
        /// </summary>
        private void DelayActivateFight()
        {
            gameObject.SetActive(true);
            timeNextSpawnEggs = Time.time + 2f;
            playerController.statsPlayer.SetTempNextSpawnPint();
            cameraPlatformer.SetBorders(16f, minimalCmeraForFight);
            cameraPlatformer.SetSize(16f, 1.8f);

            PlatformerUI.Instance.attackJoystick.SetHalfAngleAttack(50f);
            playerController.statsPlayer.SetHardMode(false);

            PlatformerUI.Instance.bossUIBar.ShowBossUIBar(new Color32(0, 227, 0, 255), statsSystem);

            secondPilone.MoveNext();

            foreach (var ignorePlayerCollider in ignorePlayerColliders)
            {
                playerController.statsPlayer.IgnoreCollider(ignorePlayerCollider, false);
            }
            playerController.statsPlayer.StartFightWitchBoss();
        }

        /// <summary>
        /// Turns toward the player at most once every 1.5 seconds. It sets only horizontal velocity
        /// and keeps the vertical part, so gravity still acts.
        /// </summary>
        private void MoveOnGround()
        {
            if (isCanFlip)
            {
                isCanFlip = false;
                Invoke("CanNowFlip", 1.5f);
                SetFacingByTarget(playerController.transform.position);
            }

            rigidbody2D.velocity = new Vector2(directionMovement.x * movementSpeedOnGround, rigidbody2D.velocity.y);
        }

        /// <summary>
        /// Bounces off limitsInAir on each axis. Each bounce restarts the reversal timer, so a
        /// random flip cannot fire right after a bound is hit.
        /// </summary>
        private void MoveInAir()
        {
            Vector2 position = rigidbody2D.position;

            if (position.x < limitsInAir.xAxis.min)
            {
                RefreshTimeNextChangeDirection();
                directionMovement.x = 1f;
                SetFacingByDirection();
            }
            else if (position.x > limitsInAir.xAxis.max)
            {
                RefreshTimeNextChangeDirection();
                directionMovement.x = -1f;
                SetFacingByDirection();
            }

            if (position.y < limitsInAir.yAxis.min)
            {
                RefreshTimeNextChangeDirection();
                directionMovement.y = 1f;
            }
            else if (position.y > limitsInAir.yAxis.max)
            {
                RefreshTimeNextChangeDirection();
                directionMovement.y = -1f;
            }

            if (timeNextChangeDirection < Time.time)
            {
                RefreshTimeNextChangeDirection();
                directionMovement.x *= -1f;
                SetFacingByDirection();
            }

            // The position variable is reused as the velocity. For example, direction (1, -1) at
            // speed 5 gives (5, -5). During an egg descent the vertical part is replaced, giving
            // (5, -4).
            position = directionMovement * movementSpeedInAir;

            if (isSpawnEggs)
            {
                position.y = -4f;
            }

            rigidbody2D.velocity = position;
        }

        private void RefreshTimeNextChangeDirection()
        {
            timeNextChangeDirection = Time.time + Random.Range(2f, 4f);
        }

        private void RefreshTimeNextSpawnEggs()
        {
            timeNextSpawnEggs = Time.time + Random.Range(6f, 8f);
        }

        /// <summary>
        /// Turns the body 180 degrees around Y when moving right and back to 0 when moving left,
        /// over 0.2 seconds.
        /// </summary>
        private void SetFacingByDirection()
        {
            if (directionMovement.x > 0)
            {
                bodyTransform.DORotate(Vector3.up * 180f, 0.2f);
            }
            else
            {
                bodyTransform.DORotate(Vector3.zero, 0.2f);
            }
        }

        /// <summary>
        /// Ignored during egg spawning unless inAnyCase is set. It reverses the horizontal
        /// direction only when the target lies on the other side, and a zero x direction never
        /// flips.
        /// </summary>
        private void SetFacingByTarget(Vector3 targetPosition, bool inAnyCase = false)
        {
            if (isSpawnEggs && inAnyCase == false)
            {
                return;
            }
            Vector2 direction = targetPosition - transform.position;
            if ((direction.x < 0 && directionMovement.x > 0) || (direction.x > 0 && directionMovement.x < 0))
            {
                directionMovement.x *= -1f;
                SetFacingByDirection();
            }
        }

        /// <summary>
        /// Damage, a push and the hurt sound apply only if the player is still in range and the
        /// boss is alive 0.4 seconds after the swing. The push follows the boss's current heading,
        /// 12 sideways and 13 up.
        /// </summary>
        private void AfterBasicAttack()
        {
            if (isPlayerInMeleeArea && !statsSystem.IsDied)
            {
                playerController.statsPlayer.TakeDamagePercent(0.15f);
                playerController.PushInDirection(new Vector2(directionMovement.x * 12, 13f), 0.5f);
                playerController.playerSounds.PlayTakeDamage();
            }
            isAttacking = false;
        }

        /// <summary>
        /// Stops the boss and turns it toward the world origin. It lays one egg at offset 0 after
        /// 0.3 seconds. With a 45% chance it lays one at -3 after another second, otherwise it
        /// waits one frame. With a 35% chance it lays one at +3 after another second. It always
        /// releases the animation and isSpawnEggs 0.5 seconds later, so each cycle makes one to
        /// three eggs in at most 2.8 seconds.
        /// </summary>
        private IEnumerator SpawnEggs()
        {
            animator.SetBool("IsSpawnEgg", true);
            rigidbody2D.velocity = Vector3.zero;
            SetFacingByTarget(Vector2.zero, true);
            yield return new WaitForSeconds(.3f);
            InstantiateEgg(0f);
            if (Random.value < .45f)
            {
                yield return new WaitForSeconds(1f);
                InstantiateEgg(-3f);
            }
            else
            {
                yield return null;
            }

            if (Random.value > .65f)
            {
                yield return new WaitForSeconds(1f);
                InstantiateEgg(3f);
            }

            yield return new WaitForSeconds(.5f);
            animator.SetBool("IsSpawnEgg", false);

            isSpawnEggs = false;
        }

        private void StatsSystem_OnTakeDamage(StatsSystem.DamageEventHandler damageEventHandler)
        {
            // Events flagged isLatestDamageTaken are skipped entirely, with no flash and no phase
            // logic.
            if (damageEventHandler.isLatestDamageTaken)
            {
                return;
            }

            rendererHandler.ShowFlashHit();

            // Once low health is set, all later hits only flash, so the boss never takes off
            // again.
            if (IsLowHealth)
            {
                return;
            }

            // With max health 1000, a hit that leaves 290 gives 0.29 and sets low health. If the
            // boss is airborne, it is sent down to lay eggs at once.
            if (statsSystem.CurrentHealthPercent() < 0.3f)
            {
                IsLowHealth = true;
                if (InAir)
                {
                    isSpawnEggs = true;
                    RefreshTimeNextSpawnEggs();
                }
                return;
            }

            if (InAir == false)
            {
                // Each hit cancels the pending reset and adds up, so hits less than 4 seconds
                // apart stack. With max health 1000, hits of 50 and 40 give 0.09, which is over
                // 0.08, so the boss takes off. A hit during egg spawning only reschedules the
                // reset.
                takeDamageInARow += damageEventHandler.damageTaken;
                CancelInvoke("ClearDamageInARow");

                if (isSpawnEggs == false && takeDamageInARow / statsSystem.MaxHealth > 0.08f)
                {
                    ClearDamageInARow();
                    InAir = true;
                    rigidbody2D.gravityScale = 0f;
                    AudioPlatformer.Instance.PlaySoundShortAtPoint(voiceUpAirSound, AudioPlatformer.AudioGroups.Effect, gameObject, 1f);
                    RefreshTimeNextSpawnEggs();
                }
                else
                {
                    Invoke("ClearDamageInARow", 4f);
                }
            }
        }

        /// <summary>
        /// Stops any egg cycle by the same string name it was started with, so StopCoroutine can
        /// find it. It then runs the death walk and ending sequence.
        /// </summary>
        private void StatsSystem_OnDied(StatsSystem statsSystem)
        {
            StopCoroutine("SpawnEggs");
            LoadPlatformer.SetFinalPlanet(SpaceMap.ProgresStates.JunglePlanet);
            StartCoroutine(MoveToDiePosition());
            PlatformerUI.Instance.bossUIBar.HideBossUIBar();
            PlayerController.CurrentPlayer.playerSounds.PlayJoyful();
            AudioPlatformer.Instance.PlaySoundShortAtPoint(voiceOnDieSound, AudioPlatformer.AudioGroups.Effect, gameObject, 0.8f);

            if (GooglePlayGamesManager.IsAuthed())
            {
                Social.ReportProgress("ACHIEVEMENT_ID_1", 100.0, (bool success) => { });
                Social.ReportProgress("ACHIEVEMENT_ID_2", 0.0, (bool success) => { });
            }
        }

        /// <summary>
        /// Takes an egg from the pool at the spawn point shifted horizontally by xOffset. It
        /// assumes the pooled element is a CleshEgg and sets its spawnOnCollision to false.
        /// </summary>
        private void InstantiateEgg(float xOffset)
        {
            var element = cleshEggsPool.ActivateOne(cleshEggStartPosition.position + Vector3.right * xOffset);
            ((CleshEgg)element).spawnOnCollision = false;
            AudioPlatformer.Instance.PlaySoundShortAtPoint(spawnEggSound, AudioPlatformer.AudioGroups.Effect, gameObject, 0.5f);
        }

        private IEnumerator MoveToDiePosition()
        {
            fallingLeaves.Play();
            rigidbody2D.velocity = Vector2.zero;
            SetFacingByTarget(diePosition.position);
            // Walks left at the air speed each physics step until it reaches diePosition, keeping
            // vertical velocity. A boss already at or left of that point skips the walk.
            while (rigidbody2D.position.x > diePosition.position.x)
            {
                rigidbody2D.velocity = new Vector2(-movementSpeedInAir, rigidbody2D.velocity.y);
                yield return new WaitForFixedUpdate();
            }
            rigidbody2D.velocity = Vector2.zero;
            animator.SetBool("IsDieBool", true);
            cleshSpawn.DeactivateAll();

            PlatformerUI.Instance.HideUI(true);
            cameraPlatformer.SetTarget(transform);
            AudioPlatformer.Instance.PlaySoundShort(dropCocoonSound, AudioPlatformer.AudioGroups.Effect);
            cocoonTran.DOLocalMoveY(-12f, 1.5f);
            // The scene switch waits until the string-scaling tween completes. The cocoon drop
            // runs alongside it over the same 1.5 seconds.
            yield return cocoonStringTran.DOScaleY(3.25f, 1.5f).WaitForCompletion();
            cocoonStringTran.gameObject.SetActive(false);
            LoadPlatformer.SwitchSceneToSaveFrien(FenveFen.Scenes.JunglePlanet_FinalComic);
        }

        private void CanNowFlip()
        {
            isCanFlip = true;
        }

        private void ClearDamageInARow()
        {
            takeDamageInARow = 0f;
        }

        public Vector3 GetPositionForAttack()
        {
            return transform.position + new Vector3(0, 1f, 0);
        }
    }
}
