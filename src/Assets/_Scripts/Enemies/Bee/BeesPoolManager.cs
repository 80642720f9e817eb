/*
 * Pools bees as child transforms and launches them in chunks that all follow one path. Awake
 * deactivates every child bee into the inactive list. It also turns each child of pathes into an
 * array of its children's world positions. ActivateChunkOfBees or ActivateBeesOnPath reset the
 * chunk state, mark the bee that will go last, and start one delayed coroutine per bee. Kill
 * counts reported by BeeWreckBehaviour drive the next-attack signal and a health reward when the
 * whole chunk dies.
 */
#region Using Declaration

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SpaceFly.Enemies.Bee;

#endregion

namespace SpaceFly
{
    /// <summary>
    /// Manages instances of bees in scene
    /// </summary>
    public class BeesPoolManager : MonoBehaviour
    {
        /// <summary>
        /// Each child of this object is one path, and its own children in order are the path's
        /// points.
        /// </summary>
        [SerializeField] private GameObject pathes;
        [SerializeField] private EffectsPoolManager explosionsPM;

        [SerializeField] private int numberOfBeesInChunk = 8;
        [SerializeField] private float delayDelta = 0.5f;

        /// <summary>
        /// Stops the next attack being signalled twice in one chunk. The pool and the last bee in
        /// the chunk both check and set it.
        /// </summary>
        [HideInInspector] public bool isNextAttackSignalSent;

        private List<Transform> _activeBees;        // List of active bees
        private List<Transform> _inactiveBees;      // List of inactive bees
        private List<Vector3[]> _pathes;            // List of pathes

        private Vector3[] _currentPath;
        private int _previousIndex;                 // Index of previous path 

        private int _killedBeesCount;

        private void Awake()
        {
            _activeBees = new List<Transform>();
            _inactiveBees = new List<Transform>();

            _pathes = new List<Vector3[]>();
            // Resets the crystal kill counter that all bees share.
            BeeWreckBehaviour.counterForSpawningCrystals = 0;

            foreach (Transform bee in transform)
            {
                _inactiveBees.Add(bee);
                bee.gameObject.SetActive(false);
            }

            foreach (Transform path in pathes.transform)
            {
                var pts = new Vector3[path.childCount];
                for (int i = 0; i < path.childCount; i++)
                {
                    pts[i] = path.GetChild(i).position;
                }
                _pathes.Add(pts);
            }
        }

        /// <summary>
        /// Invokes to activate number of bees on random path
        /// </summary>
        public void ActivateChunkOfBees()
        {
            int pathIndex = Random.Range(0, pathes.transform.childCount);
            
            // With more than one path, it rerolls until the path differs from the last one used.
            // With a single path, that path is simply reused.
            if(pathes.transform.childCount != 1)
            {
                while (pathIndex == _previousIndex)
                {
                    pathIndex = Random.Range(0, pathes.transform.childCount);
                }
            }
            ActivateBeesOnPath(pathIndex);
        }

        public void ActivateBeesOnPath(int pathIndex)
        {
            isNextAttackSignalSent = false;
            ResetLastBeeInChunk();

            // With numberOfBeesInChunk below 3, the threshold in SetKilledBeesCount is 0, so this
            // reset already sends the next-attack signal.
            SetKilledBeesCount(0);
            
            _previousIndex = pathIndex;
            _currentPath = _pathes[pathIndex];

            // Launches are staggered by delayDelta. With 8 bees and 0.5 s, the delays run 0, 0.5,
            // … 3.5 s.
            float beeTimeMultiplier = 0;
            for (int i = 0; i < numberOfBeesInChunk; i++)
            {
                StartCoroutine(ActivateBee(beeTimeMultiplier));
                beeTimeMultiplier += delayDelta;
            }
        }

        public void SetKilledBeesCount(int count)
        {
            _killedBeesCount = count;
            // Integer division sets the threshold. For example, 8/3*2 = 2*2 = 4, so the fourth
            // kill signals the next attack.
            if (!isNextAttackSignalSent && _killedBeesCount == numberOfBeesInChunk / 3 * 2)
            {
                isNextAttackSignalSent = true;
                if (GameController.SpaceFlyController.instance)
                {
                    GameController.SpaceFlyController.instance.nextAttack = true;
                }
                else if (GameController.SpaceFlyComicsController.instance)
                {
                    GameController.SpaceFlyComicsController.instance.nextAttack = true;
                }
            }

            // Wiping out the whole chunk heals the player's ship and plays the chain-kill sound.
            if (_killedBeesCount == numberOfBeesInChunk)
            {
                SpaceShipController.Instance.AddHealth();
                AudioController.PlaySound("chainKill", AudioController.StreamGroup.FX, 1);
            }
        }

        public void PlayExplosionEffect(Vector2 position)
        {
            explosionsPM.ActivateEffect(position);
        }

        public int GetKilledBeesCount()
        {
            return _killedBeesCount;
        }

        private IEnumerator ActivateBee(float time)
        {
            // When the pool runs dry, an active bee is cloned as a new inactive child. The
            // last-bee marker is then reassigned because the list has changed.
            if (_inactiveBees.Count == 0)
            {
                GameObject newBee = Instantiate(_activeBees[0].gameObject, Vector2.zero, Quaternion.identity);
                newBee.SetActive(false);
                newBee.transform.SetParent(transform);

                _inactiveBees.Add(newBee.transform);

                ResetLastBeeInChunk();
            }

            // The bee moves to the active list before the wait, so coroutines started together
            // each take a different bee. AreAllBeesInactive counts it as active from then on.
            Transform bee = _inactiveBees[0];

            _inactiveBees.Remove(bee);
            _activeBees.Add(bee);

            yield return new WaitForSeconds(time);
            bee.GetComponent<BeeAttackBehaviour>().ActivateAttack(_currentPath);
        }

        public void DeactivateBee(Transform bee)
        {
            _activeBees.Remove(bee);
            _inactiveBees.Add(bee);

            bee.gameObject.SetActive(false);
        }

        public bool AreAllBeesInactive()
        {
            return _activeBees.Count == 0;
        }

        private void ResetLastBeeInChunk()
        {
            // Clears the flag on every child bee, not just pooled ones, so only one bee carries
            // it.
            foreach (Transform bee in transform)
            {
                bee.GetComponent<BeeAttackBehaviour>().isLastInChunk = false;
            }
            if (_inactiveBees.Count > 0)
            {
                // ActivateBee takes bees from index 0, so index min(chunk, pooled)-1 is launched
                // last. For example, 8 bees with 10 pooled marks index 7.
                _inactiveBees[Mathf.Min(numberOfBeesInChunk, _inactiveBees.Count) - 1].GetComponent<BeeAttackBehaviour>().isLastInChunk = true;
            }
        }
    }
}
