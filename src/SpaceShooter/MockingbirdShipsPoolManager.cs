/*
 * Pools the mockingbird enemy ships and launches them in staggered groups along preset paths.
 * Awake fills the idle pool from this object's children and reads one path per child of the pathes
 * object. ActivateChunkOfMockingbirds picks a path and starts one delayed activation per ship.
 * Each ship moves to the active list at once and returns through DeactivateMockingBird.
 * AreAllMockingbirdssInactive reports when every launched ship is back, which callers can use to
 * decide when the next group may start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace SpaceShooter
{
    public class MockingbirdShipsPoolManager : MonoBehaviour
    {
        public static MockingbirdShipsPoolManager instance;
        [SerializeField] private GameObject pathes;
        [SerializeField] private int numberOfMockingbirdsInChunk = 8;
        [SerializeField] private float delayDelta = 1f;
        private List<Transform> _activeMockingbirds;
        private List<Transform> _inactiveMockingbirds;
        private List<Vector3[]> _pathes;
        private Vector3[] _currentPath;
        private int _previousIndex;

        private void OnDestroy()
        {
            instance = null;
        }

        private void Awake()
        {
            instance = this;
            _activeMockingbirds = new List<Transform>();
            _inactiveMockingbirds = new List<Transform>();
            _pathes = new List<Vector3[]>();
            foreach (Transform child in transform)
            {
                _inactiveMockingbirds.Add(child);
            }
            // Each path is the world positions of that path object's children, in child order.
            foreach (Transform pathTransform in pathes.transform)
            {
                Vector3[] path = new Vector3[pathTransform.childCount];
                for (int i = 0; i < pathTransform.childCount; i++)
                {
                    path[i] = pathTransform.GetChild(i).position;
                }
                _pathes.Add(path);
            }
        }

        public void ActivateChunkOfMockingbirds()
        {
            // When more than one path exists, the pick is redrawn until it differs from the
            // previous one. Because _previousIndex starts at 0, the first group also avoids path
            // 0.
            int index = UnityEngine.Random.Range(0, pathes.transform.childCount);
            while (index == _previousIndex && pathes.transform.childCount > 1)
            {
                index = UnityEngine.Random.Range(0, pathes.transform.childCount);
            }
            _previousIndex = index;
            _currentPath = _pathes[index];
            float time = 0;
            // Delays grow by delayDelta per ship: with 8 ships and 1 s, they start at 0, 1, … 7 s.
            for (int i = 0; i < numberOfMockingbirdsInChunk; i++)
            {
                StartCoroutine(ActivateMockingbird(time));
                time += delayDelta;
            }
        }
        private IEnumerator ActivateMockingbird(float time)
        {
            // An empty pool is grown by cloning the first active ship, which therefore must exist.
            // The clone is parked inactive under this object.
            if (_inactiveMockingbirds.Count == 0)
            {
                var newMockingbird = Instantiate(_activeMockingbirds[0].gameObject, Vector2.zero, Quaternion.identity);
                newMockingbird.SetActive(false);
                newMockingbird.transform.SetParent(transform);
                _inactiveMockingbirds.Add(newMockingbird.transform);
            }
            Transform mockingbird = _inactiveMockingbirds[0];
            _inactiveMockingbirds.Remove(mockingbird);
            // The ship counts as active before its delay ends, so the group is not seen as
            // finished while ships are still waiting to launch.
            _activeMockingbirds.Add(mockingbird);
            yield return new WaitForSeconds(time);
            mockingbird.GetComponent<MockingbirdController>().ActivateAttack(_currentPath);
        }

        public void DeactivateMockingBird(Transform mockingbird)
        {
            _activeMockingbirds.Remove(mockingbird);
            _inactiveMockingbirds.Add(mockingbird);
            mockingbird.gameObject.SetActive(false);
        }

        public bool AreAllMockingbirdssInactive()
        {
            return _activeMockingbirds.Count == 0;
        }
    }
}
