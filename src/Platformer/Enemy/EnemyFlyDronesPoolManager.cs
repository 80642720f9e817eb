/*
 * Pools flying drones and spawns them over time at chosen spawn points. Start collects the
 * EnemyFlyCore children, and Update and FixedUpdate drive the drones that ask for updates.
 * ActivateDrone reuses a dead drone or instantiates prefabFly, and places it at
 * spawnPointsElem[currSpawnId]. amountSpawnerdDrones counts activations minus deaths and caps how
 * many drones can be active at once. OnDieAllDrones fires when that count reaches zero while no
 * spawn run is active.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Platformer.Enemy
{
    public class EnemyFlyDronesPoolManager : MonoBehaviour
    {
        [Serializable]
        public class SpawnDirection
        {
            public Transform spawnPoint;
            public Vector2 tunelDirection;
        }

        public event Action OnDieAllDrones;
        
        [SerializeField] private Transform targetForDrones;

        [Header("You must choose one of: custom parameters or the tunel direction")]
        [SerializeField] private bool setCustomParameters;
        [SerializeField] private ConstraintCoord2D boundsSquare;
        [SerializeField] private SpawnDirection[] spawnPointsElem;

        [Header("KillDrone")]
        [SerializeField] private AudioClip deathAudioClip;
        [SerializeField] private ParticlePoolManager deathParticles = null;

        public GameObject prefabFly;

        [SerializeField] private int maxSpawnedDrones = 10;
        /// <summary>
        /// Raised on each activation and lowered on each death, so it tracks the drones currently
        /// alive.
        /// </summary>
        private int amountSpawnerdDrones;
        [SerializeField] private float timeDelayPerSpawn = 0.5f;

        private List<EnemyFlyCore> enemyPool = new List<EnemyFlyCore>();
        /// <summary>
        /// Kept equal to enemyPool.Count by InitElement and used as the loop bound.
        /// </summary>
        private int elementsCount;
        private int currSpawnId;
        /// <summary>
        /// Cleared by PauseSpawn; while it is false, IsCanSpawnMore returns false and a spawn run
        /// waits.
        /// </summary>
        private bool IsCanSpawnedNow = true;
        public bool IsSpawn { get; set; }

        private AudioSource deathAudioSource;

        private void Start()
        {
            foreach (Transform element in transform)
            {
                EnemyFlyCore core = element.GetComponent<EnemyFlyCore>();
                if (core != null)
                {
                    core.RendererUpdate();
                    InitElement(core);
                }
            }
            // Without a prefab, the first pooled child supplies the instance, so at least one
            // child drone is then required.
            if (!prefabFly)
            {
                prefabFly = enemyPool[0].GetInstance();
            }
            if (deathAudioClip)
            {
                deathAudioSource = AudioPlatformer.Instance.
                InitAudioSource(deathAudioClip, AudioPlatformer.AudioGroups.Effect, false, 0.40f);
            }
        }

        private void Update()
        {
            for (int i = 0; i < elementsCount; i++)
            {
                if (enemyPool[i].IsRequiredUpdate())
                {
                    enemyPool[i].UpdateLogic();
                }
            }
        }

        private void FixedUpdate()
        {
            for (int i = 0; i < elementsCount; i++)
            {
                if (enemyPool[i].IsRequiredUpdate())
                {
                    enemyPool[i].UpdatePhisic();
                }
            }
        }

        private void OnDestroy()
        {
            if (deathAudioSource)
            {
                Destroy(deathAudioSource);
            }
        }

        public void ActivateDrone(int countDrones, bool everyUnitElsewhere = false)
        {
            // A call is ignored while another run is active or when the count is below 1; IsSpawn
            // is cleared when the run finishes, by StopSpawn or by DeactivateAllDrones.
            if (IsSpawn || countDrones < 1)
            {
                return;
            }
            IsSpawn = true;

            ResumeSpawn();
            SetRandomSideSpawn();

            StartCoroutine(ActivateDronesPerTick(countDrones, everyUnitElsewhere));
        }

        public void ActivateDrone()
        {
            // The first drone that is not alive is reused; only when all are alive is a new one
            // instantiated under this object and added to the pool.
            for (int i = 0; i < elementsCount; i++)
            {
                if (!enemyPool[i].IsNowAlive())
                {
                    ActivateDrone(enemyPool[i]);
                    return;
                }
            }

            GameObject objEntity = Instantiate(prefabFly, transform);
            EnemyFlyCore core = objEntity.GetComponent<EnemyFlyCore>();
            InitElement(core);
            ActivateDrone(core);
        }

        public void ActivateDrone(EnemyCore element)
        {
            amountSpawnerdDrones++;

            if (!setCustomParameters)
            {
                Vector2 direction = spawnPointsElem[currSpawnId].tunelDirection;
                // The tunnel direction goes in as the first two parameters, with 0 as the third.
                element.SetSpecificParams(direction.x, direction.y, 0f);
            }
            element.Activate(spawnPointsElem[currSpawnId].spawnPoint.position, true);
        }

        public void DeactivateAllDrones(bool destroyThisPools = false, float delay = 0)
        {
            IsSpawn = false;
            // With no delay every live drone is deactivated at once; otherwise a coroutine spaces
            // them out by the delay.
            if (delay == 0)
            {
                foreach (EnemyFlyCore element in enemyPool)
                {
                    if (element.IsNowAlive())
                    {
                        element.Deactivate();
                    }
                }
                if (destroyThisPools)
                {
                    Invoke(nameof(DestroyThisPool), 2f);
                }
            }
            else
            {
                StartCoroutine(DeactivateAllDelay(destroyThisPools, delay));
            }
        }

        public bool IsMaxSpawnedDrones()
        {
            // Uses the same counter as IsCanSpawnMore but ignores the pause flag.
            return amountSpawnerdDrones >= maxSpawnedDrones;
        }

        public bool IsCanSpawnMore()
        {
            return amountSpawnerdDrones < maxSpawnedDrones && IsCanSpawnedNow;
        }

        public void ResumeSpawn()
        {
            IsCanSpawnedNow = true;
        }

        public void PauseSpawn()
        {
            IsCanSpawnedNow = false;
        }

        public void StopSpawn()
        {
            IsSpawn = false;
        }

        public void SetTargetForDrones(Transform target)
        {
            if (target)
            {
                targetForDrones = target;
                foreach (EnemyFlyCore element in enemyPool)
                {
                    element.SetTarget(target);
                }
            }
        }

        public void SetSpawnPointID(int spawnId)
        {
            // Ids at or above the array length are ignored and the current id is kept.
            if (spawnId < spawnPointsElem.Length)
            {
                currSpawnId = spawnId;
            }
        }

        public void SetRandomSideSpawn()
        {
            if (spawnPointsElem.Length < 2)
            {
                currSpawnId = 0;
                return;
            }
            // The int overload of Random.Range excludes its upper bound, so the result is a valid
            // index.
            currSpawnId = UnityEngine.Random.Range(0, spawnPointsElem.Length);
        }

        public void ElementNowDeactivated(StatsSystem targetStats)
        {
            amountSpawnerdDrones--;
            // While a run is active the event is held back, and it is not raised later when the
            // run ends unless another drone dies.
            if (amountSpawnerdDrones <= 0 && !IsSpawn && OnDieAllDrones != null)
            {
                OnDieAllDrones();
            }
            
            // Any exception from the particle pool or the stats transform is swallowed; the death
            // sound plays only when a particle was activated.
            try 
            {
                if(deathParticles.ActivateOne(targetStats.transform.position) && deathAudioSource)
                {
                    deathAudioSource.Play();
                }
            }
            catch {}
        }

        public void DestroyThisPool() // Invoked by methods
        {
            Destroy(transform.gameObject);
            if (deathParticles)
            {
                // The particle pool's object is destroyed separately from this pool's object.
                Destroy(deathParticles.gameObject);
            }
        }

        private void InitElement(EnemyFlyCore newElement)
        {
            enemyPool.Add(newElement);
            elementsCount++;

            newElement.statsSystem.OnDied += ElementNowDeactivated;

            if (setCustomParameters)
            {
                newElement.SetSpecificParams(boundsSquare);
            }
            if (targetForDrones)
            {
                newElement.SetTarget(targetForDrones);
            }
        }

        // Extentions

        private IEnumerator DeactivateAllDelay(bool destroyThisPools, float delay)
        {
            // Waits the delay after each live drone is deactivated, so the time taken grows with
            // the number of live drones.
            foreach (EnemyFlyCore element in enemyPool)
            {
                if (element.IsNowAlive())
                {
                    element.Deactivate();
                    yield return new WaitForSeconds(delay);
                }
            }
            if (destroyThisPools)
            {
                yield return new WaitForSeconds(2f);
                DestroyThisPool();
            }
        }

        private IEnumerator ActivateDronesPerTick(int countDrones, bool everyUnitElsewhere)
        {
            // When no drone can be spawned, i-- retries the same slot after the delay. For
            // example, with 3 requested and a maximum of 2, two spawn, then the loop waits until
            // one dies before the third spawns.
            for (int i = 0; i < countDrones; i++)
            {
                if (!IsSpawn)
                {
                    yield break;
                }
                if (IsCanSpawnMore())
                {
                    if (everyUnitElsewhere)
                    {
                        SetRandomSideSpawn();
                    }
                    ActivateDrone();
                }
                else
                {
                    i--;
                }
                yield return new WaitForSeconds(timeDelayPerSpawn);
            }
            // Clearing IsSpawn here lets a later ActivateDrone call start a new run.
            IsSpawn = false;
        }
    }
}
