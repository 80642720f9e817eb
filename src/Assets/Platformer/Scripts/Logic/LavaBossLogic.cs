/*
 * Runs the lava boss fight. Update walks the boss left toward moveArea.min, or back right while
 * retreating, and whenever the boss is on screen and the attack timer has passed it starts one of
 * four attack coroutines. Each attack sets isAttackingNow, which freezes movement and attack
 * choice in Update until the coroutine clears it and sets the next timeNextAttack. Hits reported
 * by StatsSystem build up a short-lived damage total that can turn the boss into a retreat, and
 * they briefly pause its movement. Nothing moves or attacks until ActivateFight is called, and
 * death cancels pending work and plays a camera sequence.
 */
using System.Collections;
using UnityEngine;
using Platformer.LevelLogic;
using Platformer.Stats;

namespace Platformer.Enemy
{
    
    /// <summary>
    /// Start fetches both required components from this object with GetComponent, so they must sit
    /// beside this script.
    /// </summary>
    [RequireComponent(typeof(StatsSystem))]
    [RequireComponent(typeof(Rigidbody2D))]
    public class LavaBossLogic : MonoBehaviour, ITargetForBomb, IIsDied
    {
        [SerializeField] Animator animator;
        [Header("Attacks")]
        [SerializeField]
        Transform attackPoint;
        [SerializeField] EnemyFlyDronesPoolManager droneManager;
        [SerializeField] SpawnNearThePlayer emergingCrystalSpawn;
        [SerializeField] GameObject rollingStonePrefab;
        [SerializeField] GameObject rollingStoneMoveOnTop;
        [SerializeField] ParticleSystem avalancheOfStones;
        [SerializeField] Transform spawnPointStone;
        [SerializeField] ParticleSystem fallOfStalactites;
        [SerializeField] ParticleSystem avalancheStalactites;
        [SerializeField] ParticleSystem takeDamageParticle;
        [SerializeField] ParticleSystem fireParticle;
        [SerializeField] Transform friendPosition;
        [SerializeField] GameObject blockWayObject;

        [Header("Audio")]
        [SerializeField] AudioSource fireSound;
        [SerializeField] AudioSource attakOneHendSound;
        [SerializeField] AudioClip audioDie;
        [SerializeField] AudioClip rolingStoneSound;
        [SerializeField] AudioClip[] angrySound;
        [SerializeField] AudioClip erthquaqeAudio;

        [Header("Movement")]
        [SerializeField] ConstraintCoord moveArea;
        [SerializeField] float movementSpeed;

        /// <summary>
        /// Both handlers are taken from the animator's object, not from this one, so that object
        /// must implement them.
        /// </summary>
        IRendererHandler mainRenderer;
        IUpdateLogicHandler skeletonAnimator;
        PlayerController playerController;
        CameraPlatformer cameraFollow;
        AudioSource erthquaqeAudioSource;
        StatsSystem statsSystem;
        new Rigidbody2D rigidbody2D;

        /// <summary>
        /// Compared against Time.time, so a value of 0 makes the next attack start on the first
        /// frame Update is free.
        /// </summary>
        float timeNextAttack;
        /// <summary>
        /// A value of -1 means no return to forward movement is scheduled; Update only tests the
        /// timer while it is above zero.
        /// </summary>
        float timeNextForwardMovement = -1;
        /// <summary>
        /// Damage summed while moving forward; it resets to zero 3 s after the last hit in the
        /// series.
        /// </summary>
        float takeDamageInARow;
        bool isActive;
        /// <summary>
        /// True while walking toward moveArea.min with negative x velocity; false while retreating
        /// toward moveArea.max.
        /// </summary>
        bool isMovementForward = true;
        bool playerOnTopPlatform;
        bool playerInDamageZone;
        /// <summary>
        /// While true, Update skips both movement and attack choice, so each attack fully owns the
        /// boss until it clears the flag.
        /// </summary>
        bool isAttackingNow;
        bool isPlayerInTube;
        /// <summary>
        /// Gates the movement block in Update; it is cleared at the left edge and during a hit
        /// stagger.
        /// </summary>
        bool isMove;

        /// <summary>
        /// Hashed once so SetMovement, which runs every moving frame, avoids string lookups.
        /// </summary>
        readonly int idMoveForward = Animator.StringToHash("MoveForward");
        readonly int idMoveBack = Animator.StringToHash("MoveBack");
        readonly int idTakeDamage = Animator.StringToHash("TakeDamage");

        #region Base methods
        void Start()
        {
            rigidbody2D = GetComponent<Rigidbody2D>();
            statsSystem = GetComponent<StatsSystem>();
            skeletonAnimator = animator.GetComponent<IUpdateLogicHandler>();
            mainRenderer = animator.GetComponent<IRendererHandler>();
            // Caches the current player at Start; ActivateFight and DealDamagePlayer use this
            // reference.
            playerController = PlayerController.CurrentPlayer;
            cameraFollow = Camera.main.GetComponent<CameraPlatformer>();
            statsSystem.OnDied += StatsSystem_OnDied;
            statsSystem.OnTakeDamage += StatsSystem_OnTakeDamage;
            // StatsSystem asks this delegate before applying a hit, so hits land only while the
            // boss is on screen.
            statsSystem.IsPossibilityDamage = IsPossibilityDamage;

            PlatformerUI.Instance.bossUIBar.SetParams(new Color32(227, 136, 0, 255), statsSystem);
            
            // This earthquake source is created once and reused by PlayErthquaqeAudio; it is
            // destroyed on death.
            erthquaqeAudioSource = AudioPlatformer.Instance.InitAudioSource(erthquaqeAudio, AudioPlatformer.AudioGroups.Effect, false, 1f);
            AudioPlatformer.Instance.RegistrAudioSource(fireSound, AudioPlatformer.AudioGroups.Effect, 1f, true);
            AudioPlatformer.Instance.RegistrAudioSource(attakOneHendSound, AudioPlatformer.AudioGroups.Effect, 1f);
        }

        void OnTriggerEnter2D(Collider2D collision)
        {
            // Being inside this trigger is what lets DealDamagePlayer hurt the player at the
            // moment of impact.
            if (!playerInDamageZone && collision.CompareTag("Player"))
                playerInDamageZone = true;
        }

        void OnTriggerExit2D(Collider2D collision)
        {
            if (playerInDamageZone && collision.CompareTag("Player"))
                playerInDamageZone = false;
        }

        void Update()
        {
            // The skeleton animation is updated every frame, even before activation or during an
            // attack.
            if (skeletonAnimator.IsRequiredUpdate())
                skeletonAnimator.UpdateLogic();

            if (!isActive || isAttackingNow)
                return;

            if (isMove)
            {
                if (isMovementForward)
                {
                    // Past the left edge the boss stops and clears isMove; it then stays parked
                    // until a large enough run of hits calls SetMovement(true).
                    if (transform.position.x < moveArea.min)
                    {
                        rigidbody2D.velocity = Vector2.zero;
                        SetMovement(false);
                        return;
                    }

                    // Reasserting SetMovement every frame keeps the animator bools in step, and
                    // keeping velocity.y leaves gravity alone.
                    SetMovement(true);    
                    rigidbody2D.velocity = new Vector3(-movementSpeed, rigidbody2D.velocity.y);
                }
                else
                {
                    // A retreat ends when the 2 s timer set by a hit during the retreat runs out,
                    // or when x passes moveArea.max. For example, a hit at 10 s sets the timer to
                    // 12 s, and at 12.01 s the boss turns forward again.
                    if ((timeNextForwardMovement > 0f && timeNextForwardMovement < Time.time) || transform.position.x > moveArea.max)
                    {
                        rigidbody2D.velocity = Vector2.zero;
                        isMovementForward = true;
                        SetMovement(true);
                        timeNextForwardMovement = -1f;
                        return;
                    }
                    SetMovement(true);
                    rigidbody2D.velocity = new Vector3(movementSpeed, rigidbody2D.velocity.y);
                }
            }

            // Movement falls through to this check in the same frame, and velocity is zeroed so
            // the boss halts before it attacks.
            if (mainRenderer.IsVisible && timeNextAttack < Time.time)
            {
                rigidbody2D.velocity = Vector2.zero;

                // A player in the tube always gets the fire attack.
                if (isPlayerInTube)
                {
                    StartCoroutine(AttackFire());
                    return;
                }

                // Otherwise the odds are 25% fire, 25% left hand (Random.Range(0, 2) returns 0 or
                // 1) and 50% right hand, which drops stalactites onto the top platform or rolls a
                // stone below it.
                if (Random.value < 0.5f)
                {
                    if (Random.Range(0, 2) == 1)
                        StartCoroutine(AttackFire());
                    else
                        StartCoroutine(AttackLeftHand());
                }
                else
                {
                    if (playerOnTopPlatform)
                        StartCoroutine(AttackRightHand());
                    else
                        StartCoroutine(AttackRightHandStone());
                }
                
            }
        }
        #endregion

        #region IDied
        public bool IsDied => statsSystem.IsDied;
        #endregion

        #region Events
        void StatsSystem_OnTakeDamage(StatsSystem.DamageEventHandler damageEventHandler)
        {
            // Events flagged isLatestDamageTaken are ignored completely, with no flash, stagger or
            // damage tally.
            if (damageEventHandler.isLatestDamageTaken)
                return;

            // Example with MaxHealth 1000: hits of 30 and 25 within 3 s give 55/1000 = 0.055,
            // above 0.05, so the boss turns to retreat. A single 30 followed by 3 quiet seconds
            // resets the total instead. A hit while already retreating pushes the turn-back to 2 s
            // from now.
            if (isMovementForward)
            {
                takeDamageInARow += damageEventHandler.damageTaken;
                CancelInvoke("ClearDamageInARow");
                if (takeDamageInARow / statsSystem.MaxHealth > 0.05f)
                {
                    ClearDamageInARow();
                    isMovementForward = false;
                    SetMovement(true);
                }
                else
                    Invoke("ClearDamageInARow", 3f);
            }
            else if(isMove)
                timeNextForwardMovement = Time.time + 2f;


            mainRenderer.ShowFlashHit();

            // Hits during an attack only flash. Otherwise a critical hit plays the TakeDamage
            // animation, and a moving boss stops for 0.8 s before EnableMovement resumes it.
            if (!isAttackingNow)
            {
                if(damageEventHandler.isCriticalDamage)
                    animator.SetTrigger(idTakeDamage);

                if (isMove)
                {
                    isMove = false;
                    Invoke("EnableMovement", 0.8f);
                }
            }
        }

        void EnableMovement()
        {
            isMove = true;
        }

        /// <summary>
        /// Cancels the named timed calls so no sound, particle or tally update fires after death.
        /// </summary>
        void StatsSystem_OnDied(StatsSystem statsSystem)
        {
            StopAllCoroutines();
            CancelInvoke("PlayAngrySound");
            CancelInvoke("EnableLowHealthEffect");
            CancelInvoke("ClearDamageInARow");
            CancelInvoke("StopErthquaqeAudio");
            fireSound.Stop();
            LoadPlatformer.SetFinalPlanet(SpaceMap.ProgresStates.LavaPlanet);
            takeDamageParticle.Stop();
            rigidbody2D.velocity = Vector2.zero;
            // Making the body kinematic keeps physics from pushing the corpse around.
            rigidbody2D.isKinematic = true;
            AudioPlatformer.Instance.PlaySoundShortAtPoint(audioDie, AudioPlatformer.AudioGroups.Effect, gameObject); ;
            PlatformerUI.Instance.bossUIBar.HideBossUIBar();
            if (erthquaqeAudioSource)
                Destroy(erthquaqeAudioSource);

            // Clearing isActive makes Update skip movement and attacks from now on.
            isActive = false;
            emergingCrystalSpawn.DeactivateAll();
            rollingStoneMoveOnTop.SetActive(false);
            // Started after StopAllCoroutines above, so the death sequence is not stopped along
            // with the attacks.
            StartCoroutine(ShowDeathBoss());
            takeDamageParticle.Stop();       
            droneManager.DeactivateAllDrones(true, 0.5f);
            PlayerController.CurrentPlayer.playerSounds.PlayJoyful();
            blockWayObject.SetActive(false);

            // Achievement progress is reported only when the Google Play Games session is
            // authenticated, and the result callbacks ignore the outcome.
            if (GooglePlayGamesManager.IsAuthed())
            {
                Social.ReportProgress("YOUR_ACHIEVEMENT_ID_1", 100, (bool success) => { });
                Social.ReportProgress("YOUR_ACHIEVEMENT_ID_2", 0, (bool success) => { });
            }
        }

        public bool IsPossibilityDamage(Attack.IUniqueAttack weaponEffect)
        {
            return mainRenderer.IsVisible;
        }
        #endregion

        #region Actions
        /// <summary>
        /// Repeated calls do nothing. The first attack comes 2 s after this call, the angry sound
        /// repeats every 6 s starting now, and the low-health check runs every second after a 3 s
        /// delay.
        /// </summary>
        public void ActivateFight()
        {
            if (isActive)
                return;

            isActive = true;
            animator.SetTrigger("IdlePlus");
            cameraFollow.LookedRange = 8f;
            cameraFollow.LockDirection(1f);
            cameraFollow.SetSize(13.5f, 2f, true);
            Earthquake(5f);
            isAttackingNow = false;
            timeNextAttack = Time.time + 2f;
            PlatformerUI.Instance.bossUIBar.ShowBossUIBar();
            playerController.statsPlayer.StartFightWitchBoss();
            InvokeRepeating("PlayAngrySound", 0f, 6f);
            InvokeRepeating("EnableLowHealthEffect", 3f, 1f);
        }

        public void PlayerOnTopPlatform(bool onTopPlatform)
        {
            playerOnTopPlatform = onTopPlatform;
        }

        public void FriendSaved()
        {
            LoadPlatformer.SwitchSceneToSaveFrien(FenveFen.Scenes.LavaPlanet_FinalComic);
        }

        /// <summary>
        /// While set, Update always picks AttackFire.
        /// </summary>
        public void IsPlayerInTube(bool inTube)
        {
            isPlayerInTube = inTube;
        }
        #endregion

        #region Base logic
        /// <summary>
        /// The camera follows the boss with the UI hidden, shakes and plays the death animation at
        /// 1.5 s, moves to friendPosition at 2.5 s, and returns to the player with the UI restored
        /// at 5.5 s.
        /// </summary>
        IEnumerator ShowDeathBoss()
        {
            cameraFollow.SetTarget(transform);
            PlatformerUI.Instance.HideUI(true);
            yield return new WaitForSeconds(1.5f);
            cameraFollow.Shake(3f, true, 1f, 10, 90f);
            animator.SetBool("IsDie", true);
            yield return new WaitForSeconds(1f);
            cameraFollow.SetTarget(friendPosition);
            yield return new WaitForSeconds(3f);
            cameraFollow.SetTargetPlayer();
            cameraFollow.UnlockDirection();
            PlatformerUI.Instance.HideUI(false);
        }

        /// <summary>
        /// Fire begins 0.67 s in and its sound lasts 3 s. After that the cooldown is 2 s, any
        /// retreat is abandoned by forcing forward movement, and 2 or 3 drones are spawned.
        /// </summary>
        IEnumerator AttackFire()
        {
            isAttackingNow = true;
            rigidbody2D.velocity = Vector2.zero;
            animator.SetTrigger("AttackFire");

            yield return new WaitForSeconds(0.67f);
            fireParticle.Play();
            fireSound.Play();

            yield return new WaitForSeconds(3f);
            fireSound.Stop();

            isAttackingNow = false;
            timeNextAttack = Time.time + 2f;
            isMovementForward = true;

            droneManager.ActivateDrone(Random.Range(2, 4));
        }

        /// <summary>
        /// The impact comes at 0.6 s and only happens if the fight is still active. It spawns 1 to
        /// 3 crystals near the player and 1 or 2 drones.
        /// </summary>
        IEnumerator AttackLeftHand()
        {
            isAttackingNow = true;
            rigidbody2D.velocity = Vector2.zero;
            animator.SetTrigger("AttackLeft");

            yield return new WaitForSeconds(0.6f);
            if (isActive)
            {
                attakOneHendSound.Play();
                cameraFollow.ShakeExplosion(attackPoint.position, 2.5f);
                PlayErthquaqeAudio(3f);
                DealDamagePlayer();
                emergingCrystalSpawn.SpawnNearPlayer(Random.Range(1, 4), 8f);
                droneManager.ActivateDrone(Random.Range(1, 3));
            }
            
            yield return new WaitForSeconds(0.4f);
            isAttackingNow = false;
            // A 30% chance of setting 0 lets Update start another attack on the next frame it is
            // free.
            if (Random.value < 0.3f)
                timeNextAttack = 0f;
            else
                timeNextAttack = Time.time + 4f;
        }
        
        /// <summary>
        /// The impact comes at 1 s. Leaving early when the fight is inactive still clears
        /// isAttackingNow, so Update is not blocked.
        /// </summary>
        IEnumerator AttackRightHand()
        {
            isAttackingNow = true;
            rigidbody2D.velocity = Vector2.zero;
            animator.SetTrigger("AttackRight");

            yield return new WaitForSeconds(1f);
            if (!isActive)
            {
                isAttackingNow = false;
                yield break;
            }

            attakOneHendSound.Play();
            cameraFollow.ShakeExplosion(attackPoint.position, 2.5f);
            PlayErthquaqeAudio(3f);
            DealDamagePlayer();
            avalancheStalactites.Play();
            // The cooldown is set before the 0.7 s recovery, so it counts from the impact: 1.5 s
            // with 30% odds, otherwise 5 s.
            if (Random.value < 0.3f)
                timeNextAttack = Time.time + 1.5f;
            else
                timeNextAttack = Time.time + 5f;
            yield return new WaitForSeconds(0.7f);
            isAttackingNow = false;

            // Stalactites fall 1.1 s after the impact, by which time the boss may already be
            // moving again.
            yield return new WaitForSeconds(0.4f);
            if (isActive)
            {
                fallOfStalactites.Play();
                droneManager.ActivateDrone(Random.Range(1, 3));
            }      
        }

        /// <summary>
        /// The impact comes at 0.7 s with a 5 s cooldown. A new stone is spawned 1.5 s after the
        /// impact, after isAttackingNow is already cleared.
        /// </summary>
        IEnumerator AttackRightHandStone()
        {
            isAttackingNow = true;
            rigidbody2D.velocity = Vector2.zero;
            animator.SetTrigger("AttackRight");

            yield return new WaitForSeconds(0.7f);
            if (!isActive)
            {
                isAttackingNow = false;
                yield break;
            }

            attakOneHendSound.Play();
            DealDamagePlayer();
            cameraFollow.ShakeExplosion(attackPoint.position, 2.5f);
            PlayErthquaqeAudio(3f);
            avalancheOfStones.Play();
            timeNextAttack = Time.time + 5f;
            yield return new WaitForSeconds(1f);
            isAttackingNow = false;

            yield return new WaitForSeconds(0.5f);

            AudioPlatformer.Instance.PlaySoundShort(rolingStoneSound, AudioPlatformer.AudioGroups.Effect, 0.8f);
            Transform instanceStone = Instantiate(rollingStonePrefab).transform;
            instanceStone.position = spawnPointStone.position;
            // The stone receives the boss's StatsSystem through OnBossDie.
            instanceStone.GetComponent<RollingStoneAttack>().OnBossDie(statsSystem);

            droneManager.ActivateDrone(Random.Range(1, 3));
        }

        //Система нанесения урона
        void DealDamagePlayer(bool isMeleeAttack = true)
        {
            // Every caller in this class uses the default melee mode, so a hit costs the player
            // 40% and pushes them left and up for 0.3 s.
            if (playerInDamageZone)
            {
                if (isMeleeAttack)
                {
                    playerController.statsPlayer.TakeDamagePercent(0.4f);//Мили 40%
                    playerController.PushInDirection(new Vector2(-20f, 15f), 0.3f);
                }
                else
                    playerController.statsPlayer.TakeDamagePercent(0.2f);//Рейндж атака 20 %

                playerController.playerSounds.PlayTakeDamage();
            }
        }

        /// <summary>
        /// Only ActivateFight uses this. The camera shake lasts the full duration, while the rumble
        /// audio stops at 70% of it.
        /// </summary>
        void Earthquake(float duration)
        {
            cameraFollow.Shake(duration, true, 1f, 10, 90f);
            PlayErthquaqeAudio(duration);
        }

        /// <summary>
        /// Sets both animator bools so that at most one of the forward and back animations is on;
        /// the parameter hides the field of the same name, hence this.isMove.
        /// </summary>
        void SetMovement(bool isMove)
        {
            this.isMove = isMove;
            if (isMove)
            {
                if (isMovementForward)
                {
                    animator.SetBool(idMoveForward, isMove);
                    animator.SetBool(idMoveBack, !isMove);
                }
                else
                {
                    animator.SetBool(idMoveForward, !isMove);
                    animator.SetBool(idMoveBack, isMove);
                }
            }
            else
            {
                animator.SetBool(idMoveForward, false);
                animator.SetBool(idMoveBack, false);
            }
        }

        /// <summary>
        /// For duration 3 the rumble stops after 2.1 s; zero or negative durations play nothing.
        /// </summary>
        void PlayErthquaqeAudio(float duration)
        {
            if (duration > 0f)
            {
                erthquaqeAudioSource.Play();
                Invoke("StopErthquaqeAudio", duration * 0.7f);
            }  
        }

        void PlayAngrySound()
        {
            // Random.Range with integer bounds excludes the upper bound, so every clip in the
            // array can be chosen.
            AudioPlatformer.Instance.PlaySoundShortAtPoint(angrySound[Random.Range(0, angrySound.Length)], AudioPlatformer.AudioGroups.Effect, attackPoint.gameObject);
        }

        void StopErthquaqeAudio()
        {
            erthquaqeAudioSource.Stop();
        }

        void EnableLowHealthEffect()
        {
            // Once health is below half, this check cancels its own repeat and leaves the particle
            // running.
            if (statsSystem.CurrentHealthPercent() < 0.5f)
            {
                CancelInvoke("EnableLowHealthEffect");
                takeDamageParticle.Play();
            }
        }

        void ClearDamageInARow()
        {
            takeDamageInARow = 0f;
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
