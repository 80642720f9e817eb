/*
 * Runs one space-shooter level. It reads the attacked object from the save data to choose the
 * level number, the visible planet and a slightly faster time scale. It then keeps asteroid waves
 * and mockingbird groups coming until the score passes the limit or the station's health drops
 * below zero. Either outcome slows time, shows the result, and after a short delayed call returns
 * to the space map; a win also saves the conquered state and the collected crystals. Other scripts
 * report score and crystals through AddGameScore and AddTotalCrystalsNumber.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FenveFen;
using SpaceMap;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SpaceShooter.GameController
{
    public class SpaceShooterLevelController : MonoBehaviour
    {
        public static SpaceShooterLevelController instance;
        [HideInInspector] public bool isStartNextAttack;
        [HideInInspector] public bool isDestroyAllAsteroidsAndEnemy;
        public EffectsPoolManager explosions;
        [SerializeField] private Text crystalsNumberLabel;
        [SerializeField] private Slider progressBar;
        [SerializeField] private EventSystem EventSystem;
        [SerializeField] private GameObject[] planets;
        [SerializeField] private AudioClip defeatSound;
      
        /// <summary>
        /// Maps saved attack-object names to an index. The index is switched on in Start, giving
        /// level = index + 1.
        /// </summary>
        private static readonly Dictionary<string, int> PlanetIndexLevel = new Dictionary<string, int>()
        {
            { "SATELITE1", 0 },
            { "SATELITE2", 1 },
            { "SATELITE3", 2 },
            { "Asteroids1", 3 },
            { "SATELITE4", 4 },
            { "SATELITE5", 5 },
            { "SATELITE6", 6 },
            { "Asteroids2", 7 },
            { "SATELITE7", 8 },
        
        };

        private AsteroidsSpawner asteroidsSpawner;
        private float timeForMockingbirdShips;
        private float waveTime;
        private int score;
        private bool isEndLevelReached;
        private bool isNextSceneLoadStart;

        [HideInInspector] public bool isShootingAllowed; // true - shooting is allowed
        private bool isSpawningEnemiesAllowed;
        private bool gameEnded;

        void OnDestroy()
        {
            instance = null;
        }
        
        void Awake()
        {
            instance = this;
            // When a ManagerGoogle instance exists, the scene's own EventSystem is switched off.
            if (ManagerGoogle.Instance) EventSystem.gameObject.SetActive(false);
            asteroidsSpawner = this.GetComponent<AsteroidsSpawner>();
        }

        void Start () 
        {
            isShootingAllowed = true;
            isSpawningEnemiesAllowed = true;
            gameEnded = false;
            progressBar.value = 0;
            StartCoroutine(LauchMockingbirdsAttack());
            var attackObjectName = SaveManager.GetCurrentAttackObject();
            int level;
            int planetNumber;
            if (attackObjectName != null && PlanetIndexLevel.TryGetValue(attackObjectName, out planetNumber))
            {
                // Levels share planets in pairs after the first. Index 0 uses planet 0, indices
                // 1–2 use planet 1, and so on up to indices 7–8 using planet 4.
                switch (planetNumber)
                {   
                    case 0:
                        level = 1;
                        planets[0].SetActive(true);
                        break;
                    case 1:
                        level = 2;
                        planets[1].SetActive(true);
                        break;
                    case 2:
                        level = 3;
                        planets[1].SetActive(true);
                        break;
                    case 3:
                        level = 4;
                        planets[2].SetActive(true);
                        break;
                    case 4:
                        level = 5;
                        planets[2].SetActive(true);
                        break;
                    case 5:
                        level = 6;
                        planets[3].SetActive(true);
                        break;
                    case 6:
                        level = 7;
                        planets[3].SetActive(true);
                        break;
                    case 7:
                        level = 8;
                        planets[4].SetActive(true);
                        break;
                    case 8:
                        level = 9;
                        planets[4].SetActive(true);
                        break;
                    default:
                        level = 1;
                        planets[0].SetActive(true);
                        break;
                }
            }
            else
            {
                level = 1;
                planets[0].SetActive(true);
            }

            // The time scale rises by 0.02 per level, so level 1 runs at 1.02 and level 9 at 1.18.
            // The physics step grows with it, for example 0.0236 s at level 9.
            Time.timeScale = 1f + level * 0.02f;
            Time.fixedDeltaTime = Time.timeScale * 0.02f;

            if (TableOfResults.Instance)
            {
                TableOfResults.Instance.ResumeTimer();
                // Shows the saved crystal total plus those picked up in this run.
                crystalsNumberLabel.text = (SaveManager.GetTotalCrystals() + TableOfResults.Instance.GetTotalCrystallPickUp()).ToString();
            }
            
            
            AudioController.PlayMusic("flight_bg_music",0.45f);
        }
        
        /// <summary>
        /// Polls once per frame, after a 2-second lead-in, and launches a new group only when
        /// another script has raised isStartNextAttack and every ship from the previous group is
        /// back in the pool.
        /// </summary>
        private IEnumerator LauchMockingbirdsAttack()
        {
            yield return new WaitForSeconds(2);
            isStartNextAttack = true;
            while (!isEndLevelReached)
            {
                if (isStartNextAttack && MockingbirdShipsPoolManager.instance.AreAllMockingbirdssInactive() && isSpawningEnemiesAllowed)
                {
                    // Clearing the flag means each request launches exactly one group.
                    isStartNextAttack = false;
                    MockingbirdShipsPoolManager.instance.ActivateChunkOfMockingbirds();
                }
                yield return null;
            }
        }

        // Update is called once per frame
        public void Update ()
        {
            if (!gameEnded)
            {
                ControlAsteroidsSpawn();
                HandleLevelEnd(Constants.LEVEL1_MAX_SCORE);
            }
        }
        public void AddGameScore(int score)
        {
            this.score += score;
            progressBar.value = this.score / 100f;
        
        }

        public void AddTotalCrystalsNumber(int number)
        {
            // Any failure in the results table is swallowed, so the label punch below still plays.
            try
            {
                TableOfResults.Instance.AddCrystallPickUp(number);
                crystalsNumberLabel.text = (FactoryManager.totalCrystals + TableOfResults.Instance.GetTotalCrystallPickUp()).ToString();
                
            } catch{}

            
            // Killing earlier tweens on the label and resetting its scale stops quick pickups from
            // stacking the effect.
            DOTween.Kill(crystalsNumberLabel.transform);
           
            crystalsNumberLabel.transform.localScale = Vector3.one;
            // From() makes the label jump to 1.2 and shrink back to its normal size.
            crystalsNumberLabel.transform.DOScale(1.2f, .4f).From();
        }

        private void ControlAsteroidsSpawn()
        {
            if(!isSpawningEnemiesAllowed)
                return;
            // waveTime runs a 40-second cycle in scaled time: spawning runs during the first 39 s,
            // pauses briefly, and after 40 s the spawner timers and the cycle reset.
            if (waveTime < 39)
            {
                asteroidsSpawner.HandleAsteroidSmallSpawn();
                asteroidsSpawner.HandleAsteroidMediumSpawn();
                asteroidsSpawner.HandleAsteroidLargeSpawn();
            }
            if (waveTime > 40)
            {
                asteroidsSpawner.ResetAsteroidsSpawningTime();
                waveTime = 0;
            }
            waveTime += Time.deltaTime;
        }

        private void HandleLevelEnd(int endScore)
        {
            // Defeat needs health strictly below zero. GoToMapSuccess sets gameEnded, so Update
            // stops calling this method after either outcome.
            if (StationHandler.instance.GetHealth() < 0f)
            {
                GoToMapSuccess(false);
            }

            // The score must exceed endScore; reaching it exactly is not enough.
            if (score > endScore)
            {
                isEndLevelReached = true;
            }
            if (isEndLevelReached && !isNextSceneLoadStart)
            {
                isNextSceneLoadStart = true;
                GoToMapSuccess(true);
            }

        }

        private void GoToMapSuccess(bool isSuccess)
        {
            // Both outcomes stop this level's Update loop and shooting, and switch to slow motion
            // at 0.2.
            gameEnded = true;
            if (isSuccess)
            {
                Time.timeScale = 0.2f;
                isDestroyAllAsteroidsAndEnemy = true;
                isShootingAllowed = false;
                var attackObjectName = SaveManager.GetCurrentAttackObject();
                SaveManager.SetConqueredState(attackObjectName, true);
            }
            else
            {
                Time.timeScale = 0.2f;
                isShootingAllowed = false;
                explosions.ActivateEffect(StationHandler.instance.transform.position);
                StationHandler.instance.gameObject.SetActive(false);
                AudioController.PlaySound(defeatSound, AudioController.StreamGroup.FX, -1, false, 1);
            }
          
            // Time scale is restored to normal before the map scene loads, and the win bookkeeping
            // runs first.
            DOVirtual.DelayedCall(1f, () => {
                Time.timeScale = 1f;   
                if(isSuccess) SetDoneLevel();              
                SceneLoader.Instance.SwitchToScene(Scenes.SpaceMapNew);
            });
            
        }

        private void SetDoneLevel()
        {
            // Adds the crystals collected in this run to the saved total, then shows the results
            // table in its finished state.
            SaveManager.SetTotalCrystals(SaveManager.GetTotalCrystals() + TableOfResults.Instance.GetTotalCrystallPickUp());
            TableOfResults.Instance.ShowTable(ProgresStates.Asteroid_2_finish, true);
        }

    }
}
