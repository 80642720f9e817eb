/*
 * Keeps a pool of ground enemies made from one prefab, capped at a maximum number alive at once,
 * and drives their rendering, logic and physics from its own Update and FixedUpdate. A repeating
 * invoke, started in Start or by setting IsSpawned to true, calls TrySpawnOneMore every
 * spawningDelay seconds. ActivateOne reuses the first pooled enemy that is not alive and
 * instantiates a new one only when none is free. Each new instance is subscribed to its death
 * event so the alive counter drops when it dies, and every activation assigns the spawner's hold
 * limits before activating the enemy.
 */
using Platformer.Attack;
using System.Collections.Generic;
using UnityEngine;

namespace Platformer.Enemy
{
    public class EnemySpawner : MonoBehaviour
    {
        [SerializeField]
        private GameObject enemyPrefab;
        [SerializeField]
        private float spawningDelay;
        [SerializeField]
        private int maxAliveEnemiesNumber;
        /// <summary>
        /// Hold limits copied into every enemy this spawner activates, so all of them share one
        /// patrol range.
        /// </summary>
        public ConstraintCoord limitPointsForEnemy;
        [SerializeField]
        private Transform spawnPoint;
        [SerializeField]
        private AudioClip spawnSound;

        /// <summary>
        /// Pool of every enemy ever instantiated; dead entries stay in the list and are reactivated
        /// rather than recreated.
        /// </summary>
        protected List<EnemyGroundCore> enemyElements = new List<EnemyGroundCore>();

        [SerializeField]
        private bool isSpawned = true;
        public bool IsSpawned
        {
            get
            {
                return isSpawned;
            }
            set
            {
                // Returning early on an unchanged value keeps a second InvokeRepeating from being
                // stacked on the one already running.
                if (value == isSpawned)
                {
                    return;
                }

                if (value)
                {
                    InvokeRepeating(nameof(TrySpawnOneMore), 0, spawningDelay);
                }
                else
                {
                    CancelInvoke(nameof(TrySpawnOneMore));
                }

                isSpawned = value;
            }
        }

        /// <summary>
        /// Count of activated enemies not yet dead: raised in the private ActivateOne and lowered
        /// by OnEnemyDie.
        /// </summary>
        private int aliveEnemiesNumber;
        private Transform parentTran;
        private int i;

        private void Start()
        {
            // Instances are parented under a new scene object named after the spawner, so this has
            // to exist before the first ActivateOne instantiates anything.
            parentTran = new GameObject($"{gameObject.name} Enemies").transform;

            if (IsSpawned)
            {
                InvokeRepeating(nameof(TrySpawnOneMore), 0, spawningDelay);
            }
        }

        private void Update()
        {
            for (i = 0; i < enemyElements.Count; i++)
            {
                // Dead pool entries are skipped but stay in the list for later reuse.
                if (enemyElements[i].IsNowAlive())
                {
                    enemyElements[i].RendererUpdate();

                    if (enemyElements[i].IsRequiredUpdate())
                    {
                        enemyElements[i].UpdateLogic();
                    }
                }
            }
        }

        private void FixedUpdate()
        {
            for (i = 0; i < enemyElements.Count; i++)
            {
                if (enemyElements[i].IsNowAlive() && enemyElements[i].IsRequiredUpdate())
                {
                    enemyElements[i].UpdatePhisic();
                }
            }
        }

        private void OnDestroy()
        {
            StopAllCoroutines();
        }

        /// <summary>
        /// Subscribed once per instance when it is created, so each death lowers the counter by
        /// exactly one.
        /// </summary>
        public void OnEnemyDie(StatsSystem enemyStats)
        {
            aliveEnemiesNumber--;
        }

        public void ActivateOne(bool isAgressive = true)
        {
            ActivateOne(spawnPoint.position, isAgressive);
        }

        public void ActivateOne(Vector3 worldPosition, bool isAgressive = true)
        {
            // With maxAliveEnemiesNumber 3 and three alive the call does nothing; a maximum of
            // zero or less means nothing is ever spawned.
            if (aliveEnemiesNumber >= maxAliveEnemiesNumber)
            {
                return;
            }

            foreach (EnemyGroundCore element in enemyElements)
            {
                // Reuse comes first: the first entry that reports not alive is reactivated and no
                // object is created.
                if (!element.IsNowAlive())
                {
                    ActivateOne(element, worldPosition, isAgressive);
                    return;
                }
            }

            GameObject enemyInstatiate = Instantiate(enemyPrefab, parentTran);
            EnemyGroundCore newEnemy = enemyInstatiate.GetComponent<EnemyGroundCore>();
            // Subscription happens only here, for fresh instances; reused enemies keep the handler
            // added when they were first created.
            newEnemy.statsSystem.OnPostDied += OnEnemyDie;

            enemyElements.Add(newEnemy);
            ActivateOne(newEnemy, worldPosition, isAgressive);
        }

        private void ActivateOne(EnemyGroundCore element, Vector3 worldPosition, bool isAgressive = true)
        {
            AudioPlatformer.Instance.PlaySoundRepeatAtPoint(spawnSound, AudioPlatformer.AudioGroups.Effect, gameObject, false);
            // Every activation, pooled or new, passes through here, so this is the single place
            // the alive count rises.
            aliveEnemiesNumber++;
            element.holdLimits = limitPointsForEnemy;
            element.Activate(worldPosition, isAgressive);
            element.SetStunned(1, false);
        }

        public void DeactivateAll()
        {
            foreach (EnemyGroundCore element in enemyElements)
            {
                // Only living entries are deactivated; dead ones are already out of play.
                if (element.IsNowAlive())
                {
                    element.Deactivate();
                }
            }
        }

        private void DestroyPullObjects(bool isDestroy)
        {
            Destroy(parentTran.gameObject);
        }

        private void TrySpawnOneMore()
        {
            if (aliveEnemiesNumber < maxAliveEnemiesNumber)
            {
                // Called by the repeating invoke; the short overload spawns at spawnPoint with
                // aggression on.
                ActivateOne();
            }
        }
    }
}
