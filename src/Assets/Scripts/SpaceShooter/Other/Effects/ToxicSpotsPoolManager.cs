/*
 * Pools child particle spots. ActivateRandomSpot always takes the first idle child, places it at
 * spawnPoint, enables and plays it, and a 1.5-second coroutine disables it and returns it to the
 * idle list. Nothing happens when every child is in use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace SpaceShooter{
    public class ToxicSpotsPoolManager : MonoBehaviour{
        public static ToxicSpotsPoolManager Instance;
        private List<Transform> activeSpots;
        private List<Transform> inactiveSpots;

        private void OnDestroy(){
            Instance = null;
        }
        
        private void Awake(){
            Instance = this;
            activeSpots = new List<Transform>();
            inactiveSpots = new List<Transform>();

            foreach (Transform t in transform){
                inactiveSpots.Add(t);
            }
        }

        public void ActivateRandomSpot(Vector2 spawnPoint){

            if (inactiveSpots.Count > 0){
                Transform target = inactiveSpots[0];
                activeSpots.Add(target);
                inactiveSpots.Remove(target);
                target.transform.position = spawnPoint;
                target.gameObject.SetActive(true);
                target.GetComponent<ParticleSystem>().Play();
                StartCoroutine(DeactivateSpot(target));
            }
        }

        /// <summary>
        /// Returned spots are appended, so the oldest freed spot is the next one reused.
        /// </summary>
        private IEnumerator DeactivateSpot(Transform spot){
            yield return new WaitForSeconds(1.5f);
            spot.gameObject.SetActive(false);
            activeSpots.Remove(spot);
            inactiveSpots.Add(spot);
        }
    }
}
