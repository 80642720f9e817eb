/*
 * Reuses a fixed set of child particle effects. ActivateShoteDust moves the first idle child to a
 * world point, enables it, plays its ParticleSystem and starts a coroutine that returns it to the
 * idle list after 1.5 seconds. If every child is busy, the request is dropped. Awake fills the
 * pool and also records six camera-derived world points.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace SpaceShooter{
    public class AsteroidStonesEffectPoolManager : MonoBehaviour{
        public static AsteroidStonesEffectPoolManager Instance;
        private List<Transform> activeStoneDust;
        private List<Transform> inactiveStoneDust;
        
        private List<Vector2> screenPoints;

        private void OnDestroy(){
            Instance = null;
        }
        
        private void Awake(){
            Instance = this;
            activeStoneDust = new List<Transform>();
            inactiveStoneDust = new List<Transform>();
            screenPoints = new List<Vector2>();

            // Each direct child must have a ParticleSystem on its own object, or activation throws
            // at Play.
            foreach (Transform t in transform){
                inactiveStoneDust.Add(t);
            }
            FindSpawnScreenPoints();
        }

        public void ActivateShoteDust(Vector2 spawnPoint){

            if (inactiveStoneDust.Count > 0){
                Transform target = inactiveStoneDust[0];
                activeStoneDust.Add(target);
                inactiveStoneDust.Remove(target);
                target.transform.position = spawnPoint;
                target.gameObject.SetActive(true);
                target.GetComponent<ParticleSystem>().Play();
                // Freed pieces are appended and index 0 is reused first, so pieces rotate in
                // order.
                StartCoroutine(DeactivateStoneDust(target));
            }
        }

        private IEnumerator DeactivateStoneDust(Transform StoneDust){
            yield return new WaitForSeconds(1.5f);
            StoneDust.gameObject.SetActive(false);
            activeStoneDust.Remove(StoneDust);
            inactiveStoneDust.Add(StoneDust);
        }
        
        /// <summary>
        /// These are the four screen corners plus the left and right mid-height edges.
        /// Screen.height / 2 is integer division, so a height of 1081 pixels gives 540.
        /// </summary>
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
