/*
 * Runs one flight level: Start resets time scale and music, and StartAttack launches three
 * coroutines. One coroutine fills the progress bar and ends the level once levelDuration has
 * elapsed. One plays a fixed list of enemy waves, one at a time. One spawns turrets and a catcher
 * on a 13-second cycle. The wave list moves on only when the public nextAttack flag is true; the
 * sequencer clears it after each wave, and the shark and bomber spawners set it again when they
 * cannot place an enemy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FenveFen;
using SpaceFly.Enemies.Turret;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SpaceFly.GameController {
    public class SpaceFlyComicsController : MonoBehaviour {

        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so it never points at a destroyed controller.
        /// </summary>
        public static SpaceFlyComicsController instance;

        public Text txtPlanetName;
        string strName;

        [HideInInspector]
        public bool nextAttack;

        public float levelDuration;
        [SerializeField] private Slider progressBar;
        /// <summary>
        /// Reset by StartAttack and advanced in FixedUpdate, so it counts only time since the
        /// attack began.
        /// </summary>
        private float levelDurationTimer = 0.0f;
        /// <summary>
        /// Keeps EndLevelSuccess from firing again on every later half-second tick after the
        /// duration has passed.
        /// </summary>
        private bool _isLevelEnded = false;

        [SerializeField, Header("Enemies")] GameObject shark;
        [SerializeField] GameObject secondShark;
        [SerializeField] GameObject bomber;
        [SerializeField] Transform turrets;
        [SerializeField] GameObject catcher;
        [SerializeField] BeesPoolManager beesPoolManager;
        [SerializeField] KamikadzesPoolManager kamikadzesPoolManager;

        /// <summary>
        /// The first three kamikaze waves use these path values in order; every later wave uses a
        /// chunk spawn instead.
        /// </summary>
        private int[] kamikadzePaths = {1, 11, 1};
        private int[] beesPaths = {2, 3};

        private float _enemyBeesSpawnTime;
        private float _enemyBullSpawnTime;
        private float _enemySharkSpawnTime;

        /// <summary>
        /// Starts at 0, so the first turret is placed at least 2 units away from y = 0.
        /// </summary>
        private float _turretPrevPosY;
        private float lastAttackTime;

        private List<Action> _enemyAttackList;
        private int kamikadzes;
        private int bees;

        private void OnDestroy() {
            instance = null;
        }

        void Awake() {
            instance = this;
        }

        // Use this for initialization
        void Start() {
            strName = "First Enemys Attack";
            Time.timeScale = 1.0f;
            // Scales the physics step with the time scale; at 1.0 this gives 0.02 s, or 50 fixed
            // steps per second.
            Time.fixedDeltaTime = Time.timeScale * 0.02f;

            AudioController.PlayMusic("flight_bg_music");
            AudioController.SetMusicVolume(0.35f);
        }

        /// <summary>
        /// Appends strName one character at a time to the text already in txtPlanetName, with a
        /// click and a pause of time seconds per character. strName is set in Start, so this needs
        /// Start to have run first.
        /// </summary>
        public IEnumerator AnimNamePlanet2(float time) {
            char[] symb = new char[strName.Length];
            for (int i = 0; i < strName.Length; i++) {
                symb[i] = strName[i];
                txtPlanetName.text += symb[i].ToString();
                AudioController.PlaySound("click");
                yield return new WaitForSeconds(time);
            }
        }

        /// <summary>
        /// Each call starts a fresh set of the three coroutines and rebuilds the wave list, so
        /// calling it twice runs both sets at once.
        /// </summary>
        public void StartAttack() {
            levelDurationTimer = 0.0f;
            StartCoroutine(UpdateProgressBar());

            _enemyAttackList = FillEnemyAttackList();
            StartCoroutine(LauchEnemyAttackListInvokation());
            StartCoroutine(LauchAdditionalEnemyAttacks(13));
        }

        private void FixedUpdate() {
            // Inside FixedUpdate, Time.deltaTime returns the fixed step, so the timer grows by
            // 0.02 s per step at normal speed.
            levelDurationTimer += Time.deltaTime;
        }

        private IEnumerator UpdateProgressBar() {
            while (true) {
                // For example, with levelDuration = 60 and a timer at 30, the bar shows 0.5; the
                // loop never exits and keeps updating after the level ends.
                progressBar.value = levelDurationTimer / levelDuration;
                if (!_isLevelEnded && levelDurationTimer > levelDuration) {
                    progressBar.value = 1.0f;
                    EndLevelSuccess();
                }
                yield return new WaitForSeconds(0.5f);
            }
        }

        /// <summary>
        /// Builds 60 waves in a fixed order; the ordering is the level's script.
        /// </summary>
        private List<Action> FillEnemyAttackList() {
            List<Action> enemyAttackList = new List<Action>();
            enemyAttackList.Add(SpawnBees);
            enemyAttackList.Add(SpawnKamikadzes);
            enemyAttackList.Add(SpawnKamikadzes);
            enemyAttackList.Add(SpawnBees);
            enemyAttackList.Add(SpawnBomber);
            enemyAttackList.Add(SpawnShark);
            enemyAttackList.Add(SpawnKamikadzes);
            enemyAttackList.Add(SpawnBomber);
            enemyAttackList.Add(SpawnBees);
            enemyAttackList.Add(SpawnKamikadzes);

            enemyAttackList.Add(SpawnBomber);
            enemyAttackList.Add(SpawnShark);
            enemyAttackList.Add(SpawnKamikadzes);
            enemyAttackList.Add(SpawnShark);
            enemyAttackList.Add(SpawnBomber);
            enemyAttackList.Add(SpawnBees);
            enemyAttackList.Add(SpawnBees);
            enemyAttackList.Add(SpawnKamikadzes);
            enemyAttackList.Add(SpawnBees);
            enemyAttackList.Add(SpawnShark);

            enemyAttackList.Add(SpawnKamikadzes);
            enemyAttackList.Add(SpawnShark);
            enemyAttackList.Add(SpawnBomber);
            enemyAttackList.Add(SpawnBees);
            enemyAttackList.Add(SpawnKamikadzes);
            enemyAttackList.Add(SpawnShark);
            enemyAttackList.Add(SpawnBomber);
            enemyAttackList.Add(SpawnShark);
            enemyAttackList.Add(SpawnKamikadzes);
            enemyAttackList.Add(SpawnShark);

            enemyAttackList.Add(SpawnBomber);
            enemyAttackList.Add(SpawnBees);
            enemyAttackList.Add(SpawnKamikadzes);
            enemyAttackList.Add(SpawnShark);
            enemyAttackList.Add(SpawnBees);
            enemyAttackList.Add(SpawnKamikadzes);
            enemyAttackList.Add(SpawnBomber);
            enemyAttackList.Add(SpawnBees);
            enemyAttackList.Add(SpawnKamikadzes);
            enemyAttackList.Add(SpawnShark);

            enemyAttackList.Add(SpawnBees);
            enemyAttackList.Add(SpawnKamikadzes);
            enemyAttackList.Add(SpawnShark);
            enemyAttackList.Add(SpawnBomber);
            enemyAttackList.Add(SpawnBees);
            enemyAttackList.Add(SpawnBees);
            enemyAttackList.Add(SpawnKamikadzes);
            enemyAttackList.Add(SpawnBees);
            enemyAttackList.Add(SpawnShark);
            enemyAttackList.Add(SpawnKamikadzes);
            enemyAttackList.Add(SpawnShark);
            enemyAttackList.Add(SpawnBomber);
            enemyAttackList.Add(SpawnBees);
            enemyAttackList.Add(SpawnShark);
            enemyAttackList.Add(SpawnShark);
            enemyAttackList.Add(SpawnShark);
            enemyAttackList.Add(SpawnKamikadzes);
            enemyAttackList.Add(SpawnShark);
            enemyAttackList.Add(SpawnBomber);
            enemyAttackList.Add(SpawnBees);
            return enemyAttackList;
        }

        IEnumerator LauchEnemyAttackListInvokation() {
            // Gives a 3.5 s lead-in before the first wave.
            yield return new WaitForSeconds(3.5f);

            int enemyAttackListSize = _enemyAttackList.Count;
            nextAttack = true;

            // i advances only when a wave fires; otherwise the loop yields each frame and polls
            // nextAttack again, so at most one wave fires per frame.
            for (int i = 0; i < enemyAttackListSize;) {
                if (nextAttack) {
                    nextAttack = false;
                    _enemyAttackList[i]();
                    i++;

                    // Read by AutoActivateAttackAfterLongPause to measure how long the sequence
                    // has been stalled.
                    lastAttackTime = Time.time;
                }
                yield return null;
            }
        }

        /// <summary>
        /// Runs 50 cycles of delay seconds each (650 s for the 13 passed by StartAttack). Even
        /// cycles try turrets first and odd cycles try the catcher first. Turrets spawn only when
        /// both child turrets are inactive, so a busy turret pair is never restarted.
        /// </summary>
        IEnumerator LauchAdditionalEnemyAttacks(float delay) {
            bool even = false;
            for (int i = 0; i < 50; i++) {
                yield return new WaitForSeconds(delay);
                if (!even) {
                    if (!turrets.GetChild(0).gameObject.activeSelf && !turrets.GetChild(1).gameObject.activeSelf) {
                        SpawnTurrets();

                    } else if (!catcher.activeSelf) {
                        SpawnCatcher();
                    }
                } else {
                    if (!catcher.activeSelf) {
                        SpawnCatcher();
                    } else if (!turrets.GetChild(0).gameObject.activeSelf && !turrets.GetChild(1).gameObject.activeSelf) {
                        SpawnTurrets();
                    }
                }
                even = !even;
            }
        }

        void SpawnBees() {
            // The first two bee waves take paths 2 and 3 from beesPaths, and later waves fall back
            // to a chunk spawn.
            if (bees < beesPaths.Length) {
                beesPoolManager.ActivateBeesOnPath(beesPaths[bees++]);
            } else {
                beesPoolManager.ActivateChunkOfBees();
            }
        }

        void SpawnKamikadzes() {
            if (kamikadzes < kamikadzePaths.Length) {
                kamikadzesPoolManager.ActivateKamikadzesOnPath(kamikadzePaths[kamikadzes++]);
            } else {
                kamikadzesPoolManager.ActivateChunkOfKamikadzes();
            }
        }

        void SpawnShark() {
            // Uses the first free shark of the two.
            if (!shark.activeSelf) {
                shark.SetActive(true);
            } else if (!secondShark.activeSelf) {
                secondShark.SetActive(true);
            } else {
                Debug.Log("SHARK ALLOCATION");
                // No shark was free, so the wave is dropped rather than retried, and the sequencer
                // is released to fire the next one.
                nextAttack = true;
            }
        }

        void SpawnBomber() {
            if (!bomber.activeSelf) {
                bomber.SetActive(true);
            } else {
                Debug.Log("BOMBER ALLOCATION");
                // Same fallback as for sharks: a busy bomber skips this wave and frees the
                // sequencer.
                nextAttack = true;
            }
        }

        void SpawnCatcher() {
            catcher.SetActive(true);
        }

        void SpawnTurrets() {
            // The second turret appears 1 s after the first, so each picks its y from the other's
            // position.
            StartCoroutine(SpawnTurret(0f, 0));
            StartCoroutine(SpawnTurret(1f, 1));
        }

        IEnumerator SpawnTurret(float delay, int index) {
            yield return new WaitForSeconds(delay);

            float randSpawnPosY = UnityEngine.Random.Range(-5.0f, 5.0f);
            // Rerolls until the new y is at least 2 units from the previous turret. For example,
            // with the previous y at 1.0, a roll of 2.5 differs by 1.5 and is drawn again. The
            // 10-unit range always leaves valid values.
            while (Mathf.Abs(randSpawnPosY - _turretPrevPosY) < 2.0f) {
                randSpawnPosY = UnityEngine.Random.Range(-5.0f, 5.0f);
            }
            
            _turretPrevPosY = randSpawnPosY;
            // Turrets always enter at x = 10 with the chosen y.
            turrets.GetChild(index).GetComponent<TurretAttackBehaviour>().Activate(new Vector2(10.0f, randSpawnPosY));
        }

        IEnumerator AutoActivateAttackAfterLongPause() {
            while (true) {
                // Polled every 5 s, so a stalled sequence is released between 10 and 15 s after
                // its last wave.
                if (Time.time - lastAttackTime >= 10f) {
                    nextAttack = true;
                    Debug.Log("activated");
                }
                yield return new WaitForSeconds(5f);
            }
        }

        public void EndLevelSuccess() {
            _isLevelEnded = true;
            // Marks the level ended before loading the next scene.
            SceneLoader.Instance.SwitchToScene(Scenes.ComicStoryPart9_15);
        }
    }
}
