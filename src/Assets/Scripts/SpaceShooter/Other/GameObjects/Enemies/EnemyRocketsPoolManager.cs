/*
 * Pools the rocket children of this object. ActivateRandomEnemyBonus takes the first idle one,
 * places it at spawn and rotates it toward the station before enabling it. DeactivateEnemyBonus
 * plays an explosion at the rocket's position, disables it and returns it to the idle list.
 * EnemyRocketController calls DeactivateEnemyBonus on its parent pool.
 */
using System.Collections.Generic;
using UnityEngine;
namespace SpaceShooter{
    public class EnemyRocketsPoolManager : MonoBehaviour{
        [SerializeField] private EffectsPoolManager ExplosionsPM;
        private List<Transform> activeEnemyBonuses;
        private List<Transform> inactiveEnemyBonuses;
        
        private void Awake(){
            activeEnemyBonuses = new List<Transform>();
            inactiveEnemyBonuses = new List<Transform>();

            foreach (Transform t in transform){
                inactiveEnemyBonuses.Add(t);
            }
        }

        public void ActivateRandomEnemyBonus(Vector2 spawn){
            if (inactiveEnemyBonuses.Count > 0){
                Transform target = inactiveEnemyBonuses[0];
                activeEnemyBonuses.Add(target);
                inactiveEnemyBonuses.Remove(target);
                LauchEB(spawn, StationHandler.instance.transform.position, target);
            }
        }

        public void DeactivateEnemyBonus(Transform enemyBonus){
            ExplosionsPM.ActivateEffect(enemyBonus.position);
            enemyBonus.gameObject.SetActive(false);
            activeEnemyBonuses.Remove(enemyBonus);
            inactiveEnemyBonuses.Add(enemyBonus);
        }

        void LauchEB(Vector3 spawn, Vector3 target, Transform enemyBonus) {
            enemyBonus.transform.position = spawn;
            Vector3 vectorToTarget = target - enemyBonus.transform.position;
            // Atan2 gives the heading in radians, so local +X faces the station; going from spawn
            // (0,5) to target (0,0) gives -90°.
            float angle = Mathf.Atan2(vectorToTarget.y, vectorToTarget.x);
            enemyBonus.transform.rotation = Quaternion.Euler(0, 0, angle * Mathf.Rad2Deg);
            enemyBonus.gameObject.SetActive(true);
        }
    }
}
