/*
 * Pools this object's child particle effects as short spots. ActivateSpot takes the first idle
 * child, places it at the given world point, enables and plays it, then a 1.5-second coroutine
 * disables it and moves it back to the idle list. A request made while all children are busy does
 * nothing. Awake builds the pool and a list of six world points from the main camera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace SpaceShooter{
    public class BubbleDestroysPoolManager : MonoBehaviour{
        public static BubbleDestroysPoolManager Instance;
        private List<Transform> activeSpots;
        private List<Transform> inactiveSpots;
        
        private List<Vector2> screenPoints;

        private void OnDestroy(){
            Instance = null;
        }
        
        private void Awake(){
            Instance = this;
            activeSpots = new List<Transform>();
            inactiveSpots = new List<Transform>();
            screenPoints = new List<Vector2>();

            // Only children present at Awake join the pool, and each needs a ParticleSystem on
            // itself.
            foreach (Transform t in transform){
                inactiveSpots.Add(t);
            }
            FindSpawnScreenPoints();
        }

        public void ActivateSpot(Vector2 spawnPoint){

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
        /// The coroutine runs on this manager, so the spot only comes back while this manager's
        /// object stays active.
        /// </summary>
        private IEnumerator DeactivateSpot(Transform spot){
            yield return new WaitForSeconds(1.5f);
            spot.gameObject.SetActive(false);
            activeSpots.Remove(spot);
            inactiveSpots.Add(spot);
        }
        
        private void FindSpawnScreenPoints() {
            screenPoints.Add(Camera.main.ScreenToWorldPoint(new Vector2(0, 0)));
            screenPoints.Add(Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, 0)));
            screenPoints.Add(Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height)));
            screenPoints.Add(Camera.main.ScreenToWorldPoint(new Vector2(0, Screen.height)));
            screenPoints.Add(Camera.main.ScreenToWorldPoint(new Vector2(0, Screen.height / 2)));
            screenPoints.Add(Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height / 2)));
        }
    }
}
