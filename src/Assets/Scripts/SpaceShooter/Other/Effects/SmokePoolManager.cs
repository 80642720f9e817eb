/*
 * Pools child smoke effects. ActivateSmoke takes the first idle child, moves it to the given point
 * and starts a coroutine that enables and plays it, waits three seconds and passes it to
 * DeactivateSmoke to return it to the idle list. The pool holds only the children present when
 * Start runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace SpaceShooter{
    public class SmokePoolManager : MonoBehaviour{
        public static SmokePoolManager Instance;
        private List<Transform> activeSmoke;
        private List<Transform> inactiveSmoke;

        private void OnDestroy(){
            Instance = null;
        }

        private void Awake(){
            Instance = this;
        }

        private void Start(){
            activeSmoke = new List<Transform>();
            inactiveSmoke = new List<Transform>();
            foreach (Transform t in transform){
                inactiveSmoke.Add(t);
            }
        }

        public void ActivateSmoke(Vector2 asteroidPosition){
            if (inactiveSmoke.Count > 0){
                Transform target = inactiveSmoke[0];
                activeSmoke.Add(target);
                inactiveSmoke.Remove(target);
                target.transform.position = asteroidPosition;
                StartCoroutine(ActivateAndDeactivateSnoke(target));
            }
        }

        /// <summary>
        /// StartCoroutine runs this body synchronously up to the first yield, so the smoke appears
        /// during the ActivateSmoke call, not a frame later.
        /// </summary>
        private IEnumerator ActivateAndDeactivateSnoke(Transform smoke){
            smoke.gameObject.SetActive(true);
            smoke.GetComponent<ParticleSystem>().Play();
            yield return new WaitForSeconds(3.0f);
            DeactivateSmoke(smoke);
        }
        
        public void DeactivateSmoke(Transform smoke){
            activeSmoke.Remove(smoke);
            inactiveSmoke.Add(smoke);
            smoke.gameObject.SetActive(false);
        }
    }
}
