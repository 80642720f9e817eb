/*
 * Runs the stone boss fight. Once ActivateFightState is called, Update fires an attack every
 * attackDelay seconds: it spawns drones and either hits the top platform or alternates between a
 * basic attack and a conveyor speed-up coroutine. Player contact cancels the conveyor attack and,
 * 0.5 s later, blasts nearby bodies away. Activation hooks the player's death and the UI's level
 * reload. StopFight unhooks them and restores the camera and joystick, and death runs StopFight
 * too and loads the final comic 3 s later.
 */
using Platformer.LevelLogic;
using UnityEngine;
using Platformer.Stats;
using System.Collections;
using System.Collections.Generic;
using Platformer.Attack;

namespace Platformer.Enemy
{
    /// <summary>
    /// The stats component read in Awake must be on this object.
    /// </summary>
    [RequireComponent(typeof(StatsSystem))]
    public class StoneBossLogic : MonoBehaviour, ITargetForBomb, IIsDied
    {
        [SerializeField] Animator animator;
        [SerializeField] Transform cameraMaximum;
        [SerializeField] float attackDelay;
        [SerializeField] PolygonCollider2D deathCollider;
        [SerializeField] CircleCollider2D headCollider;
        [SerializeField] PoolManager trashTube;
        [SerializeField] AudioClip basicAttackSound;
        [SerializeField] GameObject frontSaw;
        [SerializeField] EnemyFlyDronesPoolManager dronePool;

        [Header("Repulsion")]
        [SerializeField] LayerMask repulsionLayers;
        [SerializeField] Vector2 repulsionForce;
        [SerializeField] ParticleSystem repulsionParticle;
        [SerializeField] AudioSource repulsionSound;

        [Header("Conveyer")]
        [SerializeField] ConveyorLogic conveyorLogic;
        [SerializeField] ParticleSystem cutterParticle;
        [SerializeField] AudioSource sawActiveSound;

        public StatsSystem statsSystem { get; private set; }
        IUpdateLogicHandler skeletonAnimator;
        IRendererHandler rendererHandler;
        MeshRenderer mainRenderer;
        CameraPlatformer cameraPlatformer;
        /// <summary>
        /// Starts at 0, so the first attack fires on the first active frame.
        /// </summary>
        float timeNextAttack;
        bool isActive;
        /// <summary>
        /// Flips on every basic attack, so the two basic variants take turns.
        /// </summary>
        bool basicAttackSwitch;
        /// <summary>
        /// Flips on every attack cycle, including top-platform attacks, so basic and conveyor
        /// attacks alternate only over the cycles that reach them.
        /// </summary>
        bool attackToggleGen;
        bool isPlayerOnTopPlatform;

        /// <summary>
        /// The first time the boss is seen, a wide camera is used that narrows 5 s later.
        /// </summary>
        bool isFirstShowBoss = true;

        #region Base methods
        /// <summary>
        /// References are cached in Awake so they exist before Start subscribes to the stats
        /// events.
        /// </summary>
        private void Awake()
        {
            statsSystem = GetComponent<StatsSystem>();
            skeletonAnimator = animator.GetComponent<IUpdateLogicHandler>();
            mainRenderer = animator.GetComponent<MeshRenderer>();
            rendererHandler = animator.GetComponent<IRendererHandler>();
            cameraPlatformer = Camera.main.GetComponent<CameraPlatformer>();
        }

        void Start()
        {
            statsSystem.OnDied += StatsSystem_OnDied;
            statsSystem.OnTakeDamage += StatsSystem_OnTakeDamage;
            statsSystem.IsPossibilityDamage = IsPossibilityDamage;
            PlatformerUI.Instance.bossUIBar.SetParams(new Color32(255, 205, 0, 255), statsSystem);

            AudioPlatformer.Instance.RegistrAudioSource(sawActiveSound, AudioPlatformer.AudioGroups.Effect, 1f, true);
            AudioPlatformer.Instance.RegistrAudioSource(repulsionSound, AudioPlatformer.AudioGroups.Effect, 1f);

            CircleCollider2D bladeSawCollider = frontSaw.GetComponent<CircleCollider2D>();
            // Keeps the saw and head colliders from colliding with each other.
            Physics2D.IgnoreCollision(bladeSawCollider, headCollider);
        }

        void Update()
        {
            if (skeletonAnimator.IsRequiredUpdate())
                skeletonAnimator.UpdateLogic();

            if (isActive)
            {
                // Sets a wide size 18 framing when the boss first comes into view;
                // RefreshFightCamera then narrows it to 11 after 5 s.
                if (isFirstShowBoss && rendererHandler.IsVisible)
                {
                    isFirstShowBoss = false;
                    cameraPlatformer.SetBorders(18f, null, cameraMaximum);
                    cameraPlatformer.SetSize(18f, 3f).SetLookedOffset(13f, -1f);
                    Invoke("RefreshFightCamera", 5f);
                }

                if (statsSystem.IsDied)
                    return;

                // With attackDelay set to 4, for example, attacks start at t, t+4, t+8 and so on,
                // and each one also spawns 2 to 4 drones.
                if (timeNextAttack < Time.time)
                {
                    timeNextAttack = Time.time + attackDelay;

                    dronePool.ActivateDrone(Random.Range(2, 5));

                    // The top-platform attack is used only while the player stands there and still
                    // has control.
                    if (isPlayerOnTopPlatform && !PlayerController.CurrentPlayer.PlayerHasNoControl())
                        AttackTopPlatform();
                    else if (attackToggleGen)
                        BasitAttack();
                    else
                        StartCoroutine("AttackOnConveyer");

                    attackToggleGen = !attackToggleGen;
                }
            }
        }

        /// <summary>
        /// Only while the fight is active and the boss is alive. The player's touch cancels the
        /// conveyor attack and restores its speed, then RepulsionAll runs after 0.5 s. An enemy
        /// that touches the boss is killed through its IDiedHandler.
        /// </summary>
        void OnCollisionEnter2D(Collision2D collision)
        {
            if (isActive && !statsSystem.IsDied)
            {
                if (collision.gameObject.CompareTag("Player"))
                {
                    animator.SetTrigger("ThrovPlayerBack");
                    StopCoroutine("AttackOnConveyer");
                    cutterParticle.Stop();
                    sawActiveSound.Stop();
                    animator.SetBool("ConveyerSpeedUp", false);
                    conveyorLogic.SetSpeedDefault();
                    Invoke("RepulsionAll", 0.5f);
                }
                else if (collision.gameObject.CompareTag("Enemy"))
                    collision.gameObject.GetComponent<IDiedHandler>().KillSelf();
            }
        }
        #endregion

        #region IDied
        public bool IsDied => statsSystem.IsDied;
        #endregion

        #region Actions

        /// <summary>
        /// Repeated calls do nothing. StartFightWitchBoss is called only at full health, so
        /// re-entering after partial damage skips it.
        /// </summary>
        public void ActivateFightState()
        {    
            if (isActive)
                return;

            isActive = true;
            RefreshFightCamera();
            PlatformerUI.Instance.attackJoystick.SetHalfAngleAttack(50f);
            PlatformerUI.Instance.bossUIBar.ShowBossUIBar();
            // Both subscriptions are removed in StopFight.
            PlayerController.CurrentPlayer.statsPlayer.OnDied += DeactivateFightState; ;
            PlatformerUI.Instance.OnReloadLevel += StopFight;

            if (statsSystem.CurrentHealthPercent() == 1f)
                PlayerController.CurrentPlayer.statsPlayer.StartFightWitchBoss();
        }

        public void DeactivateFightState()
        {
            if (isActive)
            {
                isActive = false;
                StopFight();
            }
        }

        /// <summary>
        /// This overload matches the signature of the player's OnDied event.
        /// </summary>
        void DeactivateFightState(StatsSystem statsSystem)
        {
            DeactivateFightState();
        }

        public void OnPlayerBehindePulte(bool isEnabled)
        {
            isPlayerOnTopPlatform = isEnabled;
        }

        /// <summary>
        /// Interrupts the fight the way player contact does, then kills the boss, which triggers
        /// StatsSystem_OnDied.
        /// </summary>
        public void DestroySelfByBarel()
        {
            animator.SetTrigger("ThrovPlayerBack");
            StopCoroutine("AttackOnConveyer");
            animator.SetBool("ConveyerSpeedUp", false);
            conveyorLogic.SetSpeedDefault();
            repulsionParticle.Play();
            repulsionSound.Play();
            cameraPlatformer.ShakeExplosion(transform.position, 5f);
            statsSystem.KillSelf();
        }

        /// <summary>
        /// Damage with no weapon effect is always accepted; any other damage counts only while the
        /// boss is visible.
        /// </summary>
        public bool IsPossibilityDamage(IUniqueAttack weaponEffect)
        {
            if (weaponEffect == null)
                return true;

            return rendererHandler.IsVisible;
        }
        #endregion

        #region Events
        void StatsSystem_OnTakeDamage(StatsSystem.DamageEventHandler damageEventHandler)
        {
            rendererHandler.ShowFlashHit();
            // Below half health, every hit plays the roar instead of the critical-head reaction.
            if (statsSystem.CurrentHealthPercent() < 0.5f)
                animator.SetTrigger("RoarTrigg");
            else if(damageEventHandler.isCriticalDamage)
                animator.SetTrigger("TakeDamageHead");
        }

        /// <summary>
        /// Stops the coroutines first so a running conveyor attack cannot re-enable the saw effects
        /// after they are stopped below.
        /// </summary>
        void StatsSystem_OnDied(StatsSystem statsSystem)
        {
            StopAllCoroutines();
            animator.SetBool("IsDie", true);
            headCollider.enabled = false;
            PlatformerUI.Instance.bossUIBar.HideBossUIBar();
            isActive = false;
            deathCollider.enabled = true;
            cutterParticle.Stop();
            sawActiveSound.Stop();
            mainRenderer.sortingLayerName = "Default";
            trashTube.isSpawned = false;
            conveyorLogic.SetActive(false);
            frontSaw.SetActive(false);
            PlayerController.CurrentPlayer.playerSounds.PlayJoyful();
            LoadPlatformer.SetFinalPlanet(SpaceMap.ProgresStates.StonePlanet);
            PlatformerUI.Instance.HideUI(true);
            cameraPlatformer.SetTarget(transform);
            StopFight();
            // Gives the death animation and camera 3 s before the scene switch.
            Invoke("GoToFinalComic", 3f);

            if (GooglePlayGamesManager.IsAuthed())
            {
                Social.ReportProgress("YOUR_ACHIEVEMENT_ID_3", 100, (bool success) => { });
            }
        }
        #endregion

        #region Base logic
        /// <summary>
        /// Affects bodies on repulsionLayers inside a 60 by 25 box centred on the boss. Bodies with
        /// a stun handler are stunned for 0.5 s, and every body's velocity is reset before the
        /// push.
        /// </summary>
        void RepulsionAll()
        {
            repulsionParticle.Play();
            repulsionSound.Play();
            cameraPlatformer.ShakeExplosion(transform.position, 4f);
            Collider2D[] cols = Physics2D.OverlapBoxAll(transform.position, new Vector2(60, 25), 0f, repulsionLayers);
            if (cols.Length > 0)
            {
                List<int> alreadyCalculations = new List<int>();
                foreach (var col in cols)
                {
                    Rigidbody2D rigidbody = col.GetComponent<Rigidbody2D>();
                    if (!rigidbody)
                        continue;

                    // Each collider's hash code is recorded so the same collider is handled only
                    // once.
                    int id = col.GetHashCode();
                    if (!alreadyCalculations.Contains(id)) // fix for second collider
                    {
                        alreadyCalculations.Add(id);
                        IStunningHandller stunningHandller = col.GetComponent<IStunningHandller>();
                        if (stunningHandller != null)
                            stunningHandller.SetStunned(0.5f, false);


                        rigidbody.velocity = Vector2.zero;
                        // Scaling the impulse by mass gives every body the same change in
                        // velocity, equal to repulsionForce, whatever its weight.
                        rigidbody.AddForce(repulsionForce * rigidbody.mass, ForceMode2D.Impulse);
                    }
                }
            }
        }

        /// <summary>
        /// The camera shake at the saw follows 1 s after the animation trigger.
        /// </summary>
        void AttackTopPlatform()
        {
            animator.SetTrigger("AttackTopPlatform");
            Invoke("ShakeCameraSav", 1f);
        }

        /// <summary>
        /// Alternates between two attacks. One hits with the head, with shakes at 1.3 s and 2 s and
        /// an attack sound; the other hits with the saw, with a shake at 0.7 s.
        /// </summary>
        void BasitAttack()
        {
            if (basicAttackSwitch)
            {
                animator.SetTrigger("Attack1Def");
                Invoke("ShakeCameraHead", 1.3f);
                Invoke("ShakeCameraHead", 2f);
                AudioPlatformer.Instance.PlaySoundShortAtPoint(basicAttackSound, AudioPlatformer.AudioGroups.Effect, transform.position, 1f);
            }
            else
            {
                animator.SetTrigger("Attack2Def");
                Invoke("ShakeCameraSav", 0.7f);
            }
            basicAttackSwitch = !basicAttackSwitch;
        }

        /// <summary>
        /// Started by name so StopCoroutine("AttackOnConveyer") can end it. It does nothing while
        /// the skeleton reports no update is needed. Otherwise it runs a 1 s wind-up, 4 s of
        /// conveyor speed -7 with the saw effects, and clears the animator bool after another 0.2
        /// s.
        /// </summary>
        IEnumerator AttackOnConveyer()
        {
            if (!skeletonAnimator.IsRequiredUpdate())
                yield break;
            animator.SetBool("ConveyerSpeedUp", true);
            yield return new WaitForSeconds(1f);
            
             conveyorLogic.SetSpeed(-7f);
            cameraPlatformer.Shake(6f, false, 1.2f, 15, 90f);
            cutterParticle.Play();
            sawActiveSound.Play();
            yield return new WaitForSeconds(4f);
            cutterParticle.Stop();
            conveyorLogic.SetSpeedDefault();
            sawActiveSound.Stop();

            yield return new WaitForSeconds(0.2f);
            animator.SetBool("ConveyerSpeedUp", false);
        }

        void GoToFinalComic()
        {
            LoadPlatformer.SwitchSceneToSaveFrien(FenveFen.Scenes.StonePlanet_FinalComic);
        }

        /// <summary>
        /// Runs on deactivation, death and level reload. Removing handlers that are not attached
        /// does nothing, so repeated calls do no harm.
        /// </summary>
        void StopFight()
        {
            CancelInvoke("RefreshFightCamera");
            PlatformerUI.Instance.OnReloadLevel -= StopFight;
            cameraPlatformer.SetSizeDefault(1.8f).UnlockDirection().SetDefaultLookedRange();
            PlatformerUI.Instance.attackJoystick.SetDefaultAngleAttack();
            PlatformerUI.Instance.bossUIBar.HideBossUIBar();
            PlayerController.CurrentPlayer.statsPlayer.OnDied -= DeactivateFightState;
        }

        void ShakeCameraSav()
        {
            cameraPlatformer.ShakeExplosion(frontSaw.transform.position, 4f);
        }

        void ShakeCameraHead()
        {
            cameraPlatformer.ShakeExplosion(headCollider.transform.position, 4f);
        }

        /// <summary>
        /// Narrows the camera to size 11 and locks its direction to -1.
        /// </summary>
        void RefreshFightCamera()
        {
            cameraPlatformer.SetBorders(11f, null, cameraMaximum);
            cameraPlatformer.SetSize(11f, 2.5f).LockDirection(-1f).SetDefaultLookedRange();
        }
        #endregion

        /// <summary>
        /// Returns the point one unit above the boss's pivot for ITargetForBomb.
        /// </summary>
        public Vector3 GetPositionForAttack()
        {
            return transform.position + Vector3.up;
        }
    }
}
