/*
 * Keeps a pool of child objects and activates them one at a time, on a timer, in counted runs
 * through ActivatePool, or on demand. Start registers each child implementing IElementInPool and,
 * separately, each implementing IUpdateHandler. Update and FixedUpdate then drive logic and
 * physics for every registered handler that is alive and asks for updates. When every pooled
 * element is alive, a random one is cloned as a new child, added to both lists and kept in the
 * pool for good.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Platformer.LevelLogic
{
    public class PoolManager : MonoBehaviour
    {
        public bool shakeOnSpawn;
        [SerializeField] private Transform spriteShake;
        public bool isParticleOnSpawn;
        [SerializeField] private ParticleSystem particleOnSpawn;
        [SerializeField]
        private Transform specificParamm;
        public float spawnDelay = 3f;
        public bool isSpawned = true;
        
        /// <summary>
        /// Starts at 0, so when isSpawned is set the timer spawns on the first Update.
        /// </summary>
        float timeNextSpawn = 0;
        List<IElementInPool> pullElements = new List<IElementInPool>();
        protected List<IUpdateHandler> updateElement = new List<IUpdateHandler>();
        /// <summary>
        /// True while an ActivatePool run is in progress, which stops a second run from starting.
        /// </summary>
        bool isWaitNextNow = false;

        /// <summary>
        /// Loop counters shared by Update and FixedUpdate. Unity calls both on the main thread one
        /// after the other, so they never overlap.
        /// </summary>
        private int arrayCount, i;

        void Start()
        {
            foreach (Transform child in this.transform)
            {
                IElementInPool elem = child.GetComponent<IElementInPool>();
                if (elem != null)
                {
                    pullElements.Add(elem);
                }
                IUpdateHandler elemLogic = child.GetComponent<IUpdateHandler>();
                if (elemLogic != null)
                {
                    updateElement.Add(elemLogic);
                    Debug.Log("IUpdateHandler");
                }
            }
        }

        void Update()
        {
            if (isSpawned && timeNextSpawn < Time.time)
            {
                // The next spawn comes after spawnDelay plus a random offset from -1 to 2 s; with
                // the default of 3 that is between 2 and 5 s.
                timeNextSpawn = Time.time + spawnDelay + UnityEngine.Random.Range(-1f, 2f);
                ActivateOne();
            }
            // The count is taken before the loop, so handlers added during it wait until the next
            // call.
            arrayCount = updateElement.Count;
            for (i = 0; i < arrayCount; i++)
            {
                IUpdateHandler elem = updateElement[i];
                if (elem.IsNowAlive() && elem.IsRequiredUpdate())
                {
                    elem.UpdateLogic();
                }
            }
        }

        protected void FixedUpdate()
        {
            arrayCount = updateElement.Count;
            for (i = 0; i < arrayCount; i++)
            {
                IUpdateHandler elem = updateElement[i];
                if (elem.IsNowAlive() && elem.IsRequiredUpdate())
                {
                    elem.UpdatePhisic();
                }
            }
        }

        public void ActivatePool(int countDrones)
        {
            // Ignored while a run is active, or for counts below 1.
            if (isWaitNextNow || countDrones < 1)
            {
                return;
            }
            isWaitNextNow = true;
            StartCoroutine(ActivatePerTick(countDrones));
        }

        public IElementInPool ActivateOne(Vector3 position)
        {
            // An empty pool has nothing to reuse or clone, so the spawner's GameObject switches
            // itself off and null is returned.
            if (pullElements.Count == 0)
            {
                this.gameObject.SetActive(false);
                return null;
            }

            if (shakeOnSpawn)
                spriteShake.DOShakeRotation(1, Vector3.forward * 3, 4);

            if (isParticleOnSpawn)
                particleOnSpawn.Play();

            // Collects every element that is not alive and picks one at random. A new element is
            // made only when none is free.
            List<IElementInPool> inactiveElements = new List<IElementInPool>();
            foreach (IElementInPool elem in pullElements)
            {
                if (!elem.IsNowAlive())
                {
                    inactiveElements.Add(elem);
                }
            }
            IElementInPool result;
            if (inactiveElements.Count == 0)
            {
                result = InstantiateOne();
                result.Activate(position);
            }
            else
            {
                result = inactiveElements[UnityEngine.Random.Range(0, inactiveElements.Count)];
                result.Activate(position);
            }
            return result;
        }

        IElementInPool InstantiateOne()
        {
            // Clones the GameObject of a randomly chosen existing element as a child of this pool.
            GameObject element = pullElements[UnityEngine.Random.Range(0, pullElements.Count)].GetInstance();
            GameObject instance = Instantiate(element, transform);
            IElementInPool elemPull = instance.GetComponent<IElementInPool>();

            IUpdateHandler elemLogic = instance.GetComponent<IUpdateHandler>();
            if (elemLogic != null)
            {
                updateElement.Add(elemLogic);
            }
            // The clone is configured with the specificParamm transform and deactivated before it
            // is returned, so ActivateOne's Activate call starts it from the inactive state.
            elemPull.SetSpecificParams(specificParamm);
            pullElements.Add(elemPull);
            elemPull.Deactivate();
            return elemPull;
        }

        public IElementInPool ActivateOne()
        => ActivateOne(this.transform.position);

        IEnumerator ActivatePerTick(int countDrones)
        {
            for (int i = 0; i < countDrones; i++)
            {
                // The flag is checked before each spawn, so clearing it ends the run early.
                if (isWaitNextNow == false)
                {
                    yield break;
                }
                ActivateOne();
                // Spawns are spaced by spawnDelay. For example, 3 drones with a spawnDelay of 3
                // spawn at 0, 3 and 6 s, and the flag clears at 9 s.
                yield return new WaitForSeconds(spawnDelay);
            }
            isWaitNextNow = false;
        }
    }
}
