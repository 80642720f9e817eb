/*
 * Runs one flight level of a space shooter. Awake and Start read the saved attack target to pick a
 * difficulty stage, planet title and per-weapon enemy damage. StartAttack then starts a timed
 * progress bar, a scripted wave list that advances through the shared nextAttack flag, and a side
 * loop that alternates turrets and a catcher. The flag is cleared when a wave spawns and set again
 * when the wave's enemies are gone, when a spawn cannot happen, or from outside through the public
 * field. The level ends by timeout (EndLevelSuccess) or by an external EndLevelLoss call, and each
 * path slows time and then switches scene.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

using SpaceFly.Enemies;
using SpaceFly.Enemies.Asteroid;
using SpaceFly.Enemies.Cathcher;
using SpaceFly.Enemies.Turret;

using SpaceMap;

namespace SpaceFly.GameController
{
    /// <summary>
    /// Scene-wide singleton that owns the level timer, wave sequencing, spawning of every enemy
    /// kind, bonus forwarding and both level-end sequences.
    /// </summary>
    public class SpaceFlyController : MonoBehaviour
    {

        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so other scripts reach the live controller only
        /// while this object exists.
        /// </summary>
        public static SpaceFlyController instance;

        [HideInInspector] public EnemiesModificationController enemiesModificationController;

        /// <summary>
        /// Gate for the scripted wave list: LauchEnemyAttackListInvokation fires the next entry
        /// only while this is true and clears it at once. SpawnShark, SpawnBomber,
        /// AutoActivateWithoutEnemiesOnScene and outside scripts set it back to true.
        /// </summary>
        [HideInInspector] public bool nextAttack = false;

        /// <summary>
        /// Difficulty stage picked in Awake; its integer value is also used as the row into
        /// kamikadzePaths and beesPaths and as the index into bosses.
        /// </summary>
        private EnemiesModificationController.EnemiesModification stage;

        private BonusesSpawnController _bonusesController;

        public EffectsPoolManager partsExplosionPM;

        public GameObject loseText;

        [Header("Enemies")]
        [SerializeField]
        private GameObject shark;

        [SerializeField]
        private GameObject secondShark;

        [SerializeField]
        private GameObject[] bosses;

        [SerializeField]
        private Transform turrets;

        [SerializeField]
        private GameObject catcher;

        [SerializeField]
        private BeesPoolManager beesPoolManager;

        [SerializeField]
        private KamikadzesPoolManager kamikadzesPoolManager;

        public Text txtPlanetName;
        private string strName;

        /// <summary>
        /// One row per stage with two path ids each; the kamikadzes counter walks the columns, so
        /// only the first two kamikadze waves of a level use fixed paths.
        /// </summary>
        private int[,] kamikadzePaths = new int[5, 2] { { 6, 11 }, { 2, 5 }, { 6, 1 }, { 4, 8 }, { 10, 5 } };
        /// <summary>
        /// Same layout as kamikadzePaths, read by SpawnBees through the bees counter.
        /// </summary>
        private int[,] beesPaths = new int[5, 2] { { 1, 3 }, { 5, 2 }, { 3, 4 }, { 5, 4 }, { 1, 2 } };

        public float levelDuration;
        /// <summary>
        /// Accumulated in FixedUpdate and compared with levelDuration; reset to zero by
        /// StartAttack.
        /// </summary>
        private float levelDurationTimer = 0;

        [SerializeField]
        private Slider progressBar;

        [SerializeField]
        private Text crystalsLabelText;

        [SerializeField]
        private AudioClip defeatSound;

        private float _stoneSSpawnTime;
        private float _stoneMSpawnTime;
        private float _stoneLSpawnTime;

        private float _enemyBeesSpawnTime;
        private float _enemyBullSpawnTime;
        private float _enemySharkSpawnTime;

        private float _stonePositionY;
        private float _stonePositionYPrevious;

        /// <summary>
        /// Y of the last placed turret, shared by both SpawnTurret coroutines so consecutive
        /// turrets keep at least 2 units apart; it starts at 0.
        /// </summary>
        private float _turretPrevPosY;

        private List<Action> _enemyAttackList;
        public bool _isLevelEnded = false;

        /// <summary>
        /// Count of fixed-path waves already used; once it reaches the column count of 2, later
        /// waves fall back to random chunks.
        /// </summary>
        private int kamikadzes = 0;
        private int bees = 0;

        /// <summary>
        /// While true the wave list is paused; set here when a boss is spawned and expected to be
        /// cleared by other code.
        /// </summary>
        public bool bomberActivated = false;

        public SlowMotionController _motionController { get; private set; }

        /// <summary>
        /// False for the asteroid levels, which makes EndLevelSuccess save progress and return to
        /// the map instead of loading the shooter scene.
        /// </summary>
        bool isPlayShooter = true;

        private void OnDestroy()
        {
            instance = null;
        }
        private void Awake()
        {
            // Assigned in Awake so other components can use the singleton from their own Start.
            instance = this;

            _bonusesController = GetComponent<BonusesSpawnController>();
            _motionController = GetComponent<SlowMotionController>();

            // Maps the saved attack target to a stage, two targets per stage up to STAGE4 and one
            // for STAGE5; unknown targets use STAGE1. Start repeats the same mapping to configure
            // the modification controller.
            if (SaveManager.GetCurrentAttackObject() == "SATELITE1")
            {
                stage = EnemiesModificationController.EnemiesModification.STAGE1;
            }
            else if (SaveManager.GetCurrentAttackObject() == "SATELITE2")
            {
                stage = EnemiesModificationController.EnemiesModification.STAGE1;
            }
            else if (SaveManager.GetCurrentAttackObject() == "SATELITE3")
            {
                stage = EnemiesModificationController.EnemiesModification.STAGE2;
            }
            else if (SaveManager.GetCurrentAttackObject() == "Asteroids1")
            {
                stage = EnemiesModificationController.EnemiesModification.STAGE2;
            }
            else if (SaveManager.GetCurrentAttackObject() == "SATELITE4")
            {
                stage = EnemiesModificationController.EnemiesModification.STAGE3;
            }
            else if (SaveManager.GetCurrentAttackObject() == "SATELITE5")
            {
                stage = EnemiesModificationController.EnemiesModification.STAGE3;
            }
            else if (SaveManager.GetCurrentAttackObject() == "SATELITE6")
            {
                stage = EnemiesModificationController.EnemiesModification.STAGE4;
            }
            else if (SaveManager.GetCurrentAttackObject() == "Asteroids2")
            {
                stage = EnemiesModificationController.EnemiesModification.STAGE4;
            }
            else if (SaveManager.GetCurrentAttackObject() == "SATELITE7")
            {
                stage = EnemiesModificationController.EnemiesModification.STAGE5;
            }
            else
            {
                stage = EnemiesModificationController.EnemiesModification.STAGE1;
            }
        }

        private void Start()
        {
            enemiesModificationController = GetComponent<EnemiesModificationController>();

            // Each known target sets the enemy modification stage, the title shown by
            // AnimNamePlanet and the damages; the default case shows the raw target id and uses
            // the highest damage set.
            string nameAttack = SaveManager.GetCurrentAttackObject();

            Debug.Log("SDFGDF g- " + nameAttack);

            switch (nameAttack)
            {
                case "SATELITE1":
                    enemiesModificationController.SetEnemiesModificetionStage(EnemiesModificationController.EnemiesModification.STAGE1);
                    strName = "Satellite: Yanky Delta 3.1";
                    SetAllShipsDamages(1, 1, 1, 2);
                    break;
                case "SATELITE2":
                    enemiesModificationController.SetEnemiesModificetionStage(EnemiesModificationController.EnemiesModification.STAGE1);
                    strName = "Satellite: Yanky Delta 3.2";
                    SetAllShipsDamages(1, 1, 1, 2);
                    break;
                case "SATELITE3":
                    enemiesModificationController.SetEnemiesModificetionStage(EnemiesModificationController.EnemiesModification.STAGE2);
                    strName = "Planet: Bravo Echo Charli 6.2.5s";
                    SetAllShipsDamages(1, 2, 1, 3);
                    break;
                case "Asteroids1":
                    enemiesModificationController.SetEnemiesModificetionStage(EnemiesModificationController.EnemiesModification.STAGE2);
                    // Asteroid levels clear isPlayShooter so a successful finish goes back to the
                    // map.
                    isPlayShooter = false;
                    strName = "Asteroids: Bravo Echo Charli 6.2.5";
                    SetAllShipsDamages(1, 2, 1, 3);
                    break;
                case "SATELITE4":
                    enemiesModificationController.SetEnemiesModificetionStage(EnemiesModificationController.EnemiesModification.STAGE3);
                    strName = "Satellite: Lima Golf 2.0.7";
                    SetAllShipsDamages(2, 2, 2, 4);
                    break;
                case "SATELITE5":
                    enemiesModificationController.SetEnemiesModificetionStage(EnemiesModificationController.EnemiesModification.STAGE3);
                    strName = "Satellite_1: Ocean Foxstrot 1";
                    SetAllShipsDamages(2, 2, 2, 4);
                    break;
                case "SATELITE6":
                    enemiesModificationController.SetEnemiesModificetionStage(EnemiesModificationController.EnemiesModification.STAGE4);
                    strName = "Satellite_2: Ocean Foxstrot 2";
                    SetAllShipsDamages(3, 2, 3, 5);
                    break;
                case "Asteroids2":
                    enemiesModificationController.SetEnemiesModificetionStage(EnemiesModificationController.EnemiesModification.STAGE4);              
                    isPlayShooter = false;
                    strName = "Asteroids: Echo Golf 0.0.0";
                    SetAllShipsDamages(3, 2, 3, 5);
                    break;
                case "SATELITE7":
                    enemiesModificationController.SetEnemiesModificetionStage(EnemiesModificationController.EnemiesModification.STAGE5);
                    strName = "Satellite: Echo Golf 0.0.0";
                    SetAllShipsDamages(4, 3, 5, 7);
                    break;
                default:
                    enemiesModificationController.SetEnemiesModificetionStage(EnemiesModificationController.EnemiesModification.STAGE1);
                    strName = nameAttack;
                    SetAllShipsDamages(4, 3, 5, 7);
                    break;
            }

            // Shows the saved crystal total; AddTotalCrystalsNumber later adds this level's
            // pickups on top.
            crystalsLabelText.text = SpaceMap.FactoryManager.totalCrystals.ToString();
            TableOfResults.Instance.StartTimer();
            TableOfResults.Instance.SetChestType(SpaceMap.Chests.ChestType.Basic);
            AudioController.PlayMusic("flight_bg_music", 0.35f);
        }

        /// <summary>
        /// Pushes per-shot damage into the four enemy projectile pools; for example SATELITE7 gives
        /// bee shells 4, turret shells 3, shark arrows 5 and bomber bombs 7.
        /// </summary>
        private void SetAllShipsDamages(int beesDamage, int turretDamage, int sharkDamage, int bomberDamage)
        {
            EnemyShellsPoolManager.Instance.SetShellDamage(beesDamage);
            EnemyShellsTPoolManager.Instance.SetShellTDamage(turretDamage);
            EnemyArrowsPoolManager.Instance.SetArrowDamage(sharkDamage);
            EnemyBombsPoolManager.Instance.SetBombDamage(bomberDamage);
        }

        /// <summary>
        /// Coroutine that types strName one character per interval, playing a click for each. It
        /// appends to whatever txtPlanetName already holds, so the label must be cleared before
        /// starting it; a 20-character name with time 0.05 takes about one second.
        /// </summary>
        public IEnumerator AnimNamePlanet(float time)
        {
            char[] symbs = new char[strName.Length];

            for (int i = 0; i < strName.Length; i++)
            {
                symbs[i] = strName[i];
                txtPlanetName.text += symbs[i].ToString();

                AudioController.PlaySound("click", AudioController.StreamGroup.FX, 1.0f, false, 1.0f);
                yield return new WaitForSeconds(time);
            }
        }

        /// <summary>
        /// Entry point of the fight, called from outside after the intro. It resets the timer,
        /// starts the progress and idle-check loops, picks the stage's wave list and then starts
        /// the wave and side-attack coroutines.
        /// </summary>
        public void StartAttack()
        {
            levelDurationTimer = 0;
            StartCoroutine(UpdateProgressBar());

            StartCoroutine(AutoActivateWithoutEnemiesOnScene());

            switch (stage)
            {
                case EnemiesModificationController.EnemiesModification.STAGE1:
                    _enemyAttackList = GetAttackListFirstStage();
                    break;
                case EnemiesModificationController.EnemiesModification.STAGE2:
                    _enemyAttackList = GetAttackListSecondStage();
                    break;
                case EnemiesModificationController.EnemiesModification.STAGE3:
                    _enemyAttackList = GetAttackListThirdStage();
                    break;
                case EnemiesModificationController.EnemiesModification.STAGE4:
                    _enemyAttackList = GetAttackListFourthStage();
                    break;
                case EnemiesModificationController.EnemiesModification.STAGE5:
                    _enemyAttackList = GetAttackListFifthStage();
                    break;
            }

            StartCoroutine(LauchEnemyAttackListInvokation());
            // Turrets and the catcher come every 18 seconds of scaled time, independent of the
            // scripted waves.
            StartCoroutine(LauchAdditionalEnemyAttacks(18.0f));
        }

        /// <summary>
        /// Inside FixedUpdate, Time.deltaTime returns the fixed step, so the timer follows scaled
        /// game time and runs slower while timeScale is below 1.
        /// </summary>
        void FixedUpdate()
        {
            levelDurationTimer += Time.deltaTime;
        }

        /// <summary>
        /// Records a crystal pickup and shows saved total plus this level's pickups. DOKill stops a
        /// running pulse and the scale is reset first, so rapid pickups restart the pulse from 1.2
        /// back to 1 over 0.4 seconds instead of piling up.
        /// </summary>
        public void AddTotalCrystalsNumber(int number)
        {
            TableOfResults.Instance.AddCrystallPickUp(number);

            crystalsLabelText.text = (SpaceMap.FactoryManager.totalCrystals + TableOfResults.Instance.GetTotalCrystallPickUp()).ToString();

            crystalsLabelText.transform.DOKill();
            crystalsLabelText.transform.localScale = Vector3.one;
            crystalsLabelText.transform.DOScale(1.2f, 0.4f).From();
        }

        public EnemiesModificationController.EnemiesModification GetDifficultyLevel()
        {
            return stage;
        }

        /// <summary>
        /// Polls once per second for the whole scene lifetime: with levelDuration 60 and a timer of
        /// 30 the bar shows 0.5, and once the timer passes 60 without a loss the level is finished
        /// as a success.
        /// </summary>
        private IEnumerator UpdateProgressBar()
        {
            while (true)
            {
                progressBar.value = levelDurationTimer / levelDuration;

                if (!_isLevelEnded && levelDurationTimer > levelDuration)
                {
                    progressBar.value = 1.0f;
                    EndLevelSuccess();
                }
                yield return new WaitForSeconds(1);
            }
        }

        /// <summary>
        /// Scripted order for STAGE1, 30 entries; each entry is one wave, consumed in order by
        /// LauchEnemyAttackListInvokation.
        /// </summary>
        private List<Action> GetAttackListFirstStage()
        {
            List<Action> list = new List<Action>();
            list.Add(SpawnKamikadzes);
            list.Add(SpawnBees);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnBees);
            list.Add(SpawnShark);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnBees);
            list.Add(SpawnBomber);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnShark);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnShark);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnBees);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnBomber);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnBees);
            list.Add(SpawnShark);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnShark);
            list.Add(SpawnBees);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnShark);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnBomber);
            list.Add(SpawnBees);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnShark);
            list.Add(SpawnKamikadzes);
            return list;
        }

        /// <summary>
        /// STAGE2 order, 27 entries.
        /// </summary>
        private List<Action> GetAttackListSecondStage()
        {
            List<Action> list = new List<Action>();
            list.Add(SpawnKamikadzes);
            list.Add(SpawnBees);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnShark);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnShark);
            list.Add(SpawnBees);
            list.Add(SpawnBomber);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnShark);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnBees);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnBees);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnShark);
            list.Add(SpawnBomber);
            list.Add(SpawnBees);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnBees);
            list.Add(SpawnShark);
            list.Add(SpawnBees);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnShark);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnBomber);
            return list;
        }

        /// <summary>
        /// STAGE3 order, 29 entries.
        /// </summary>
        private List<Action> GetAttackListThirdStage()
        {
            List<Action> list = new List<Action>();
            list.Add(SpawnKamikadzes);
            list.Add(SpawnBees);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnShark);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnBees);
            list.Add(SpawnShark);
            list.Add(SpawnBomber);
            list.Add(SpawnBees);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnShark);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnBees);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnBees);
            list.Add(SpawnShark);
            list.Add(SpawnBomber);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnShark);
            list.Add(SpawnBees);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnShark);
            list.Add(SpawnBees);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnShark);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnBomber);
            return list;
        }

        /// <summary>
        /// STAGE4 order, 29 entries, opening with bees rather than kamikadzes.
        /// </summary>
        private List<Action> GetAttackListFourthStage()
        {
            List<Action> list = new List<Action>();
            list.Add(SpawnBees);
            list.Add(SpawnShark);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnBees);
            list.Add(SpawnShark);
            list.Add(SpawnBees);
            list.Add(SpawnBomber);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnShark);
            list.Add(SpawnBees);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnShark);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnBees);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnBees);
            list.Add(SpawnShark);
            list.Add(SpawnBomber);
            list.Add(SpawnBees);
            list.Add(SpawnShark);
            list.Add(SpawnBees);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnShark);
            list.Add(SpawnBees);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnShark);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnBomber);
            return list;
        }

        /// <summary>
        /// STAGE5 order, 31 entries, opening with a shark.
        /// </summary>
        private List<Action> GetAttackListFifthStage()
        {
            List<Action> list = new List<Action>();
            list.Add(SpawnShark);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnBees);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnShark);
            list.Add(SpawnBees);
            list.Add(SpawnShark);
            list.Add(SpawnBomber);
            list.Add(SpawnBees);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnShark);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnBees);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnBees);
            list.Add(SpawnShark);
            list.Add(SpawnBomber);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnShark);
            list.Add(SpawnBees);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnShark);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnBees);
            list.Add(SpawnBomber);
            list.Add(SpawnBees);
            list.Add(SpawnKamikadzes);
            list.Add(SpawnShark);
            list.Add(SpawnKamikadzes);
            return list;
        }

        /// <summary>
        /// Walks the wave list once, checking every frame, and fires an entry only when nextAttack
        /// is set and no boss is active. After the last entry no more scripted waves come; only the
        /// side attacks and the timer continue.
        /// </summary>
        private IEnumerator LauchEnemyAttackListInvokation()
        {
            yield return new WaitForSeconds(1.0f);
            // Count is cached once; the list is not changed during the level.
            int enemyAttackListSize = _enemyAttackList.Count;

            nextAttack = true;
            for (int i = 0; i < enemyAttackListSize;)
            {
                if (nextAttack && !bomberActivated)
                {
                    nextAttack = false;
                    _enemyAttackList[i].Invoke();
                    // The index only advances when an entry actually fires, so a frame where the
                    // gate is closed retries the same entry.
                    i++;
                }

                yield return null;
            }
        }

        /// <summary>
        /// Every 3 seconds, reopens the wave gate when no wave enemies remain, so the next wave
        /// waits for the player to clear the current one but never longer than about 3 seconds
        /// after that.
        /// </summary>
        private IEnumerator AutoActivateWithoutEnemiesOnScene()
        {
            while (true)
            {
                int enemies = CountOfScenarioEnemies();

                if (enemies == 0 && !nextAttack)
                {
                    nextAttack = true;
                }

                yield return new WaitForSeconds(3.0f);
            }
        }

        /// <summary>
        /// Runs 50 rounds of delay seconds each, 900 seconds at the 18 used by StartAttack. Odd
        /// rounds prefer turrets and even rounds prefer the catcher, each falling back to the other
        /// when the preferred one is busy.
        /// </summary>
        private IEnumerator LauchAdditionalEnemyAttacks(float delay)
        {
            bool even = false;

            for (int i = 0; i < 50; i++)
            {
                yield return new WaitForSeconds(delay);

                if (!even)
                {
                    // Turrets are only respawned as a pair, when neither child of turrets is
                    // active.
                    if (!turrets.GetChild(0).gameObject.activeSelf && !turrets.GetChild(1).gameObject.activeSelf)
                    {
                        SpawnTurrets();
                    }
                    else if (!catcher.activeSelf && !bomberActivated)
                    {
                        SpawnCatcher();
                    }
                }
                else
                {
                    if (!catcher.activeSelf && !bomberActivated)
                    {
                        SpawnCatcher();
                    }
                    else if (!turrets.GetChild(0).gameObject.activeSelf && !turrets.GetChild(1).gameObject.activeSelf)
                    {
                        SpawnTurrets();
                    }
                }
                even = !even;
            }
        }

        public void ActivateCrystal(Vector2 position)
        {
            _bonusesController.SpawnBonus(position, Enums.FlyBonusType.Crystals);
        }

        /// <summary>
        /// Drops a double-fire bonus with 40% probability; otherwise nothing is spawned.
        /// </summary>
        public void ActivateBonus(Vector2 position)
        {
            if (UnityEngine.Random.value < 0.4f)
            {
                _bonusesController.SpawnBonus(position, Enums.FlyBonusType.DOUBLE_FIRE);
            }
        }


        public void ActivateCrystalOrBonus50(Vector2 position)
        {
            _bonusesController.ActivateCrystalOrBonus50(position);
        }

        public void SetDoubleFireBonusesCount(int count)
        {
            _bonusesController.SetDoubleFireBonusesCount(count);
        }

        public int GetDoubleFireBonusCount()
        {
            return _bonusesController.GetDoubleFireBonusCount();
        }

        /// <summary>
        /// The first two bee waves use this stage's fixed paths; if the stage casts to 1, they use
        /// paths 5 then 2, and every later wave calls ActivateChunkOfBees.
        /// </summary>
        private void SpawnBees()
        {
            if (bees < beesPaths.GetLength(1))
            {
                beesPoolManager.ActivateBeesOnPath(beesPaths[(int)stage, bees++]);
            }
            else
            {
                beesPoolManager.ActivateChunkOfBees();
            }
        }

        /// <summary>
        /// Same scheme as SpawnBees: with a stage cast of 1 the first two waves use paths 2 and 5,
        /// then chunks follow.
        /// </summary>
        private void SpawnKamikadzes()
        {
            if (kamikadzes < kamikadzePaths.GetLength(1))
            {
                kamikadzesPoolManager.ActivateKamikadzesOnPath(kamikadzePaths[(int)stage, kamikadzes++]);
            }
            else
            {
                kamikadzesPoolManager.ActivateChunkOfKamikadzes();
            }
        }

        /// <summary>
        /// Up to two sharks can be on screen; when both are active the wave is skipped by reopening
        /// the gate so the list does not stall.
        /// </summary>
        private void SpawnShark()
        {
            if (!shark.activeSelf)
            {
                shark.SetActive(true);
            }
            else if (!secondShark.activeSelf)
            {
                secondShark.SetActive(true);
            }
            else
            {
                nextAttack = true;
            }
        }

        /// <summary>
        /// Each stage has its own boss. Spawning it sets bomberActivated, which pauses both the
        /// wave list and catcher spawns; if that boss is already active the entry is skipped by
        /// reopening the gate.
        /// </summary>
        private void SpawnBomber()
        {
            GameObject boss = bosses[(int)stage];

            if (!boss.activeSelf)
            {
                boss.SetActive(true);
                bomberActivated = true;
            }
            else
            {
                nextAttack = true;
            }
        }

        private void SpawnCatcher()
        {
            catcher.SetActive(true);
        }

        /// <summary>
        /// The second turret appears one second after the first.
        /// </summary>
        private void SpawnTurrets()
        {
            StartCoroutine(SpawnTurret(0.0f, 0));
            StartCoroutine(SpawnTurret(1.0f, 1));
        }

        /// <summary>
        /// Places a turret at x 10 with a random y in [-5, 5], redrawing until it is at least 2
        /// units from the last turret's y. With the initial previous y of 0 the first draw cannot
        /// land in (-2, 2); a draw of 3 then forces the second into [-5, 1] or [5, 5].
        /// </summary>
        private IEnumerator SpawnTurret(float delay, int index)
        {
            yield return new WaitForSeconds(delay);
            float randSpawnPosY = UnityEngine.Random.Range(-5f, 5f);

            while (Mathf.Abs(randSpawnPosY - _turretPrevPosY) < 2.0f)
            {
                randSpawnPosY = UnityEngine.Random.Range(-5f, 5f);
            }
            _turretPrevPosY = randSpawnPosY;
            turrets.GetChild(index).GetComponent<TurretAttackBehaviour>().Activate(new Vector2(10.0f, randSpawnPosY));
        }

        /// <summary>
        /// Called by UpdateProgressBar on timeout. It destroys every remaining active enemy except
        /// asteroids with 1000 damage, freezes player movement, disables the slow-motion object and
        /// runs at 0.2 speed while the results timer pauses.
        /// </summary>
        private void EndLevelSuccess()
        {
              GameObject[] enemies = GameObject.FindGameObjectsWithTag("EnemyShip");
            for (int i = 0; i < enemies.Length; i++)
            {
                if (enemies[i].activeSelf && enemies[i].GetComponent<IWreckBehaviour>() != null && enemies[i].GetComponent<AsteroidMain>() == null)
                {
                    enemies[i].GetComponent<IWreckBehaviour>().TakeDamage(1000.0f);
                }
            }

            SpaceShipController.Instance.isMovementAllowed = false;
            _motionController.gameObject.SetActive(false);

            Time.timeScale = 0.2f;

            TableOfResults.Instance.PauseTimer();
            // The perfect-run achievement is only reported for a signed-in player whose ship took
            // no hit this level; the result callback is ignored.
            if (GooglePlayGamesManager.IsAuthed() && !SpaceShipController.Instance.HasBeenHitSinceLevelStart())
            {
                Social.ReportProgress("ACHIEVEMENT_PERFECT_RUN_ID", 100.0, (bool success) => { return; });
            }

            // DOTween's DelayedCall ignores time scale by default, so this fires after one real
            // second even at timeScale 0.2, and normal speed must be restored before leaving the
            // scene.
            DOVirtual.DelayedCall(1.0f, () =>
            {
                Time.timeScale = 1.0f;
                if (isPlayShooter)
                {
                    FenveFen.SceneLoader.Instance.SwitchToScene(FenveFen.Scenes.SpaceShooter);
                }
                else
                {
                    // Asteroid levels commit progress here: the level index is advanced and this
                    // level's crystal pickups are added to the saved total before the results
                    // table and map are shown.
                    SaveManager.SetCurrentLevel(SaveManager.GetCurrentLevel() + 1);
                    SaveManager.SetTotalCrystals(SaveManager.GetTotalCrystals() + TableOfResults.Instance.GetTotalCrystallPickUp());
                    TableOfResults.Instance.ShowTable(ProgresStates.Asteroid_1_finish,true);
                    FenveFen.SceneLoader.Instance.SwitchToScene(FenveFen.Scenes.SpaceMapNew);
                }             
            });
        }

        /// <summary>
        /// Counts only active wave enemies, leaving out asteroids, turrets and the catcher, so
        /// those never hold back the next scripted wave.
        /// </summary>
        private int CountOfScenarioEnemies()
        {
            int count = 0;

            GameObject[] enemies = GameObject.FindGameObjectsWithTag("EnemyShip");
            for (int i = 0; i < enemies.Length; i++)
            {
                if (enemies[i].activeSelf && enemies[i].GetComponent<IWreckBehaviour>() != null &&
                    enemies[i].GetComponent<AsteroidMain>() == null && enemies[i].GetComponent<TurretController>() == null &&
                    enemies[i].GetComponent<CatcherController>() == null)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Public loss entry, called from outside. It marks the level ended so UpdateProgressBar
        /// cannot also declare success, then slows to half speed, plays the defeat sound and starts
        /// the end animation.
        /// </summary>
        public void EndLevelLoss()
        {
            _isLevelEnded = true;

            Time.timeScale = 0.5f;

            AudioController.PlaySound(defeatSound, AudioController.StreamGroup.FX, -1.0f, false, 1.0f);

            StartCoroutine(_LooseLevelEndAnimation());

        }

        /// <summary>
        /// The first WaitForSeconds runs at timeScale 0.5, so it lasts about two real seconds;
        /// after normal speed is restored the lose text shows for one more second before the
        /// results table opens in its failed state and the map loads.
        /// </summary>
        private IEnumerator _LooseLevelEndAnimation()
        {
            _motionController.FadingWithLowHealth();
            partsExplosionPM.ActivateEffect(SpaceShipController.Instance.transform.position);
            yield return new WaitForSeconds(1.0f);

            Time.timeScale = 1.0f;


            loseText.SetActive(true);
            _motionController.SmoothDark();
            yield return new WaitForSeconds(1.0f);

            TableOfResults.Instance.ShowTable(ProgresStates.Asteroid_1_finish,false);
            FenveFen.SceneLoader.Instance.SwitchToScene(FenveFen.Scenes.SpaceMapNew);
        }
    }
}
