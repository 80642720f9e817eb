/*
 * Runs a boss fight where the boss walks to each inactive computer in list order, switches it on,
 * and spawns drone waves through the shared drone pool. ActiveLogic starts the fight. Update then
 * drives the walk-and-activate loop, which pauses on activationComputer until AttackAllActive
 * clears it. Once every computer is active, AttackAllActive fires lastWeapon and schedules
 * InstaKillPlayer. When the boss dies, it kills every computer, restores the camera, pans to the
 * friend room and drops the platform. Spine animation is ticked by hand from Update, and only
 * while the boss is active or dead.
 */
using DG.Tweening;
using Platformer.Player;
using Platformer.Stats;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Platformer.Enemy
{
    /// <summary>
    /// Boss brain that moves between computers; it is the bomb target through GetPositionForAttack
    /// and reports death through IsDied.
    /// </summary>
    public class BrainBigBoss : MonoBehaviour, ITargetForBomb, IIsDied
    {
        [SerializeField]
        private BigBossWeaponController lastWeapon;

        [Header("Brain enemy")]
        [SerializeField]
        private bool facingRight;
        [SerializeField]
        private float moveSpeed;
        [SerializeField]
        private ParticleSystem destroyParticle;
        [SerializeField]
        private Animator spineAnimator;
        private StatsSystem statsSystem;

        [SerializeField]
        private Transform friendRoomCameraPosition;

        [Header("Activate")]
        [SerializeField]
        private SpriteRenderer fadeBossRoom;
        [SerializeField]
        private Transform fallPlatformm;
        [SerializeField]
        private ParticleSystem fallPlatfogmSparks;
        private CameraPlatformer cameraFollow;
        [SerializeField]
        private float zTargetAngleFallPlatform;

        [Header("Weapons attack")]
        public List<BigBossComputer> computers = new List<BigBossComputer>();
        [SerializeField]
        private float fireTime = 3f;
        [SerializeField]
        private float cameraSize = 13.5f;

        [Header("Enemies trash")]
        public EnemyFlyDronesPoolManager dronesPool;
        [SerializeField]
        private int amountDronesInWawe;

        /// <summary>
        /// True while the current computer is being switched on, or once none are left to activate;
        /// it blocks movement in Update until AttackAllActive resets it.
        /// </summary>
        private bool activationComputer;
        private bool isActive;
        private Transform bodyTransform;
        private SkeletonAnimatorUpdatable skeletonAnimator;
        private BigBossComputer currComputer;
        private IRendererHandler rendererHandler;
        private int currPlayerPosition;
        private StatsPlayer statsPlayer;

        /// <summary>
        /// Caches components from the Spine body child: its transform, the updatable skeleton
        /// animator and the renderer handler used for hit flashes.
        /// </summary>
        private void Awake()
        {
            statsSystem = GetComponent<StatsSystem>();
            bodyTransform = spineAnimator.transform;
            skeletonAnimator = bodyTransform.GetComponent<SkeletonAnimatorUpdatable>();
            rendererHandler = bodyTransform.GetComponent<IRendererHandler>();
        }

        /// <summary>
        /// Gives every computer a back reference to this brain and subscribes to death and damage
        /// events. The skeleton animator starts disabled until ActiveLogic turns it on.
        /// </summary>
        private void Start()
        {
            statsPlayer = PlayerController.CurrentPlayer.statsPlayer;
            cameraFollow = Camera.main.GetComponent<CameraPlatformer>();

            foreach (var computer in computers)
            {
                computer.brainBoss = this;
            }
            statsSystem.OnDied += StatsSystem_OnDied;
            statsSystem.OnTakeDamage += StatsSystem_OnTakeDamage;

            skeletonAnimator.enabled = false;
        }

        private void Update()
        {
            // The skeleton is ticked while the boss is active and also after death, so the death
            // animation keeps playing once isActive is false.
            if (IsDied || isActive)
            {
                if (skeletonAnimator.IsRequiredUpdate())
                {
                    skeletonAnimator.UpdateLogic();
                }
            }

            if (isActive == false)
            {
                return;
            }
            if(activationComputer)
            {
                return;
            }
            // This may set activationComputer when every computer is already active, so the flag
            // is checked again before currComputer is used.
            GetNextComputer();
            if(activationComputer)
            {
                return;
            }

            // Within 3 units horizontally, the boss stops, turns the computer on and spawns half a
            // wave. Integer division means 5 drones gives 2 and 1 gives 0.
            if(Mathf.Abs(transform.position.x - currComputer.transform.position.x) < 3f)
            {
                currComputer.ActivateComputer();
                activationComputer = true;
                spineAnimator.SetBool("IsRun", false);
                dronesPool.ActivateDrone(amountDronesInWawe / 2);
            }
            else
            {
                LoockAtTarget(currComputer.transform.position);
                transform.Translate((facingRight ? Vector3.right : Vector3.left) * moveSpeed * Time.deltaTime);
            }
        }

        public bool IsDied => statsSystem.IsDied;

        /// <summary>
        /// Runs only once, because isActive stays true until death or the insta-kill clears it. The
        /// useTween argument is passed to StartFight.
        /// </summary>
        public void ActiveLogic(bool useTween = true)
        {
            if (isActive)
            {
                return;
            }
            isActive = true;
            skeletonAnimator.enabled = true;
            StartCoroutine(StartFight(useTween));
        }

        /// <summary>
        /// Makes every active computer scan its zone. lastWeapon also scans only when all computers
        /// are active; an empty list counts as all active.
        /// </summary>
        public void ScanAllActive()
        {
            int numActive = 0;
            foreach (var weapon in computers)
            {
                if (weapon.isActive)
                {
                    weapon.ScanAttackZone();
                    numActive++;
                }
            }
            if (numActive == computers.Count)
            {
                lastWeapon.StartScan();
            }
        }

        /// <summary>
        /// Clears activationComputer so that Update moves on to the next computer. Attack is sent
        /// to every computer whether active or not, but only active ones count toward the full set.
        /// </summary>
        public void AttackAllActive()
        {
            int numActive = 0;
            activationComputer = false;
            foreach (var weapon in computers)
            {
                weapon.Attack(fireTime);
                if (weapon.isActive)
                {
                    numActive++;
                }
            }
            // When all computers are on and the boss is alive, the final weapon fires and the
            // player is killed 1 second later. Otherwise the final weapon is stopped.
            if (numActive == computers.Count && !IsDied)
            {
                lastWeapon.Attack();
                Invoke("InstaKillPlayer", 1f);
            }
            else
            {
                lastWeapon.Stop();
            }
        }

        public void EnterPlayer(int position)
        {
            currPlayerPosition = position;
        }

        public void FriendSaved()
        {
            LoadPlatformer.SetFinalPlanet(SpaceMap.ProgresStates.IcePlanet);
            LoadPlatformer.SwitchSceneToSaveFrien(FenveFen.Scenes.IcePlanet_FinalComic);
        }

        /// <summary>
        /// The camera pans to the friend-room point, and DropFallPlatform runs as the callback of
        /// that pan.
        /// </summary>
        private void StatsSystem_OnDied(StatsSystem statsSystem)
        {
            isActive = false;
            spineAnimator.SetBool("IsDie", true);
            destroyParticle.Play();
            foreach(var comp in computers)
            {
                comp.statsSystem.KillSelf();
                comp.StopActivateComputer();
            }
            RestoreCameraParams();
            dronesPool.DeactivateAllDrones();
            cameraFollow.LookAtTarget(friendRoomCameraPosition, 3f, DropFallPlatform);
            PlayerController.CurrentPlayer.playerSounds.PlayJoyful();

            if (GooglePlayGamesManager.IsAuthed())
            {
                Social.ReportProgress("ACHIEVEMENT_ID_2", 100.0, (bool success) => { });
                Social.ReportProgress("ACHIEVEMENT_ID_3", 0.0, (bool success) => { });
            }
        }

        private void StatsSystem_OnTakeDamage(StatsSystem.DamageEventHandler damageEventHandler)
        {
            rendererHandler.ShowFlashHit();
        }

        /// <summary>
        /// Flips only when the target is on the side the boss is not facing; a target at the same x
        /// causes no flip.
        /// </summary>
        private void LoockAtTarget(Vector3 target)
        {
            Vector2 direction = target - transform.position;
            if ((direction.x < 0 && facingRight) || (direction.x > 0 && !facingRight))
            {
                Flip();
            }
        }

        /// <summary>
        /// Mirrors only the body child through localScale.x. The root is not mirrored, so Update
        /// chooses the move direction from facingRight instead.
        /// </summary>
        private void Flip()
        {
            facingRight = !facingRight;
            var scale = bodyTransform.localScale;
            scale.x *= -1;
            bodyTransform.localScale = scale;
        }

        /// <summary>
        /// Picks a new target only when there is none yet or the current one is already active. The
        /// first inactive computer in list order wins and starts a full drone wave.
        /// </summary>
        private void GetNextComputer()
        {
            if(currComputer == null || currComputer.isActive)
            {
                foreach (var computer in computers)
                {
                    if (!computer.isActive)
                    {
                        currComputer = computer;
                        dronesPool.ActivateDrone(amountDronesInWawe);
                        spineAnimator.SetBool("IsRun", true);
                        return;
                    }
                }
                activationComputer = true;
            }
        }

        private void RestoreCameraParams()
        {
            var platfUI = PlatformerUI.Instance;
            platfUI.attackJoystick.SetDefaultAngleAttack();
            platfUI.bossUIBar.HideBossUIBar();
            cameraFollow.SetSizeDefault(1.8f,true);
        }

        private void DealDamageOnPlayer()
        {
            if(currPlayerPosition >= computers.Count - 1)
            {
                return;
            }
            if(computers[currPlayerPosition].isActive)
            {
                statsPlayer.TakeDamagePercent(0.51f);
            }
        }

        /// <summary>
        /// Does nothing if the boss has already died during the 1 second delay. Otherwise it stops
        /// the boss and puts the player in hard mode before killing them.
        /// </summary>
        private void InstaKillPlayer()
        {
            if(IsDied)
            {
                return;
            }
            isActive = false;
            RestoreCameraParams();
            statsPlayer.SetHardMode(true);
            statsPlayer.KillSelf();
        }

        /// <summary>
        /// Fades the boss-room overlay to zero alpha over 2 seconds. After 0.5 seconds it spawns
        /// the first wave and schedules the skeleton animator to be disabled 5 seconds later.
        /// </summary>
        private IEnumerator StartFight(bool useTween)
        {
            yield return new WaitForSeconds(0f);
            fadeBossRoom.DOColor(new Color32(72, 40, 136, 0), 2f);
            yield return new WaitForSeconds(0.5f);
            dronesPool.ActivateDrone(amountDronesInWawe);
            Invoke("DisableSpineAnim", 5f);
        }

        private void DisableSpineAnim()
        {
            skeletonAnimator.enabled = false;
        }

        /// <summary>
        /// Tilts the platform to 10 degrees less than the target angle over 0.8 seconds and lowers
        /// it to local y -30 over 2 seconds.
        /// </summary>
        private void DropFallPlatform()
        {
            fallPlatfogmSparks.Play();
            fallPlatformm.transform.DORotate(new Vector3(0, 0, zTargetAngleFallPlatform - 10), 0.8f);
            fallPlatformm.transform.DOLocalMoveY(-30f, 2f);
        }

        /// <summary>
        /// Aim point for bombs, one unit above the boss's pivot.
        /// </summary>
        public Vector3 GetPositionForAttack()
        {
            return transform.position + new Vector3(0, 1f, 0);
        }
    }
}
