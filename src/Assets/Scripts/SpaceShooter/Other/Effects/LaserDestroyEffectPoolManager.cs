/*
 * Pools child explosion effects. ActivateExplosion moves the first idle child to the given point,
 * enables and plays it, and a coroutine hands it to DeactivateExplosion two seconds later.
 * DeactivateExplosion moves it back to the idle list and disables it. Requests made while every
 * child is busy are dropped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace SpaceShooter{
    public class LaserDestroyEffectPoolManager : MonoBehaviour{
        public static LaserDestroyEffectPoolManager Instance;
        private List<Transform> activeExplosions;
        private List<Transform> inactiveExplosions;

        private void OnDestroy(){
            Instance = null;
        }

        private void Awake(){
            Instance = this;
        }

        /// <summary>
        /// The lists are created here rather than in Awake, so ActivateExplosion and
        /// DeactivateExplosion must not run before this object's Start, or they hit null lists.
        /// </summary>
        private void Start(){
            activeExplosions = new List<Transform>();
            inactiveExplosions = new List<Transform>();

            foreach (Transform t in transform){
                inactiveExplosions.Add(t);
            }
        }

        public void ActivateExplosion(Vector2 asteroidDestroyPoint){

            if (inactiveExplosions.Count > 0){
                Transform target = inactiveExplosions[0];
                activeExplosions.Add(target);
                inactiveExplosions.Remove(target);
                target.transform.position = asteroidDestroyPoint;
                target.gameObject.SetActive(true);
                target.GetComponent<ParticleSystem>().Play();
                StartCoroutine(WaitAndDeactivateExplosion(target));
            }
        }

        private IEnumerator WaitAndDeactivateExplosion(Transform explosion){
            yield return new WaitForSeconds(2f);
            DeactivateExplosion(explosion);
        }

        public void DeactivateExplosion(Transform explosion){
            activeExplosions.Remove(explosion);
            inactiveExplosions.Add(explosion);
            explosion.gameObject.SetActive(false);
        }
    }
}
