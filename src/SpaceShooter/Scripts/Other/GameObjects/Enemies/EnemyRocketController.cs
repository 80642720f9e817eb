/*
 * Drives one pooled rocket. It returns itself to its parent EnemyRocketsPoolManager, which also
 * plays the explosion, when hit by a laser shell, a shell or a shield, when it reaches the
 * station, or while the level's destroy-all flag is set. Clicking it tweens its Rigidbody2D to the
 * station over 2.5 seconds, and disabling it stops two sound keys if they are playing.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using SpaceShooter.GameController;
using UnityEngine;
namespace SpaceShooter{
    public class EnemyRocketController : MonoBehaviour{
        private EnemyRocketsPoolManager enemyRocketsPoolManager;

        private void Awake(){
            enemyRocketsPoolManager = transform.parent.GetComponent<EnemyRocketsPoolManager>();
        }

        private void Update() {
            if (SpaceShooterLevelController.instance.isDestroyAllAsteroidsAndEnemy) {
                enemyRocketsPoolManager.DeactivateEnemyBonus(transform);
            }
        }
        
        private void OnMouseDown() {
            GetComponent<Rigidbody2D>().DOMove(StationHandler.instance.transform.position, 2.5f);
        }

        private void OnEnable() {
            StartCoroutine(LaunchStartActivity());
        }

        private void OnDisable() {
            if (AudioController.IsSoundPlaying("gorenie_raket_iz_osnovnogo_korablya")) {
                AudioController.StopSound("gorenie_raket_iz_osnovnogo_korablya");
            }
            if (AudioController.IsSoundPlaying("ulet_raket_iz_osnovnogo_korablya")) {
                AudioController.StopSound("ulet_raket_iz_osnovnogo_korablya");
            }
        }

        private void OnTriggerEnter2D(Collider2D other){
            if (other.tag == "LaserShell" || other.tag == "Shell" || other.tag == "Saver"){
                enemyRocketsPoolManager.DeactivateEnemyBonus(transform);
                // A shield hit removes the rocket without scoring, while laser and shell hits add
                // 1.
                if (other.tag != "Saver") {
                    SpaceShooterLevelController.instance.AddGameScore(1);
                }
            }
            if (other.tag == "Station"){
                enemyRocketsPoolManager.DeactivateEnemyBonus(transform);
                // A station impact costs 2 health, compared with 0.5 for a mockingbird shell.
                StationHandler.instance.MakeDamage(2f);
            }
        }

        IEnumerator LaunchStartActivity(){
            yield return null;
        }
    }
}
