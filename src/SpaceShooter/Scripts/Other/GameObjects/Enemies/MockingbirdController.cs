/*
 * One enemy ship in an attack wave. ActivateAttack enables it, puts it at the first waypoint and
 * tweens it along a Catmull-Rom path for flyTime seconds, spawning one shell two thirds of the way
 * through. A laser shell, an object whose name starts with RageRocket, or the level's destroy-all
 * flag blows it up early, and either way DeactivateThis adds a point and passes it to
 * MockingbirdShipsPoolManager. Disabling it cancels the pending shot and the tween, adds a kill
 * when TableOfResults exists and, for the last ship of a chunk, signals the next attack.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using SpaceFly.Enemies;
using UnityEngine;

namespace SpaceShooter {
    public class MockingbirdController : MonoBehaviour {
        [SerializeField] private GameObject enemyMBShell;
        [SerializeField] private EffectsPoolManager explosionsPM;
        [SerializeField] private bool isLastInChunk;

        [SerializeField] private float flyTime = Constants.MOCKINGBIDS_FLY_TIME;

        private Parent3dModelRotator parent3dModelRotator;

        void OnEnable() {
            AudioController.PlaySound(Random.value <= 0.5f ? "prilet_korablya_protivnica" : "zvuk_proletaushego_korablya_random", AudioController.StreamGroup.FX, 0.65f);
        }

        void OnDisable() {
            StopAllCoroutines();
            transform.DOKill();
            if (TableOfResults.Instance) {
                TableOfResults.Instance.AddKills(1);
            }
            if (isLastInChunk && GameController.SpaceShooterLevelController.instance) {
                GameController.SpaceShooterLevelController.instance.isStartNextAttack = true;
            }
        }

        void Awake() {
            parent3dModelRotator = GetComponent<Parent3dModelRotator>();
        }
        void Update() {
            if (GameController.SpaceShooterLevelController.instance.isDestroyAllAsteroidsAndEnemy) {
                explosionsPM.ActivateEffect(transform.position);
                AudioController.PlaySound(Random.value <= 0.5f ? "vzriv_1" : "vzriv_2");
                DeactivateThis();
            }
        }
        void FixedUpdate() {
            parent3dModelRotator.PerformFixedUpdateLogic();
        }

        public void ActivateAttack(Vector3[] path) {
            // The object is enabled first because a coroutine cannot start on an inactive object.
            // The path needs at least one point.
            gameObject.SetActive(true);
            transform.localPosition = path[0];
            transform.DOPath(path, flyTime, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(Ease.Linear).SetLookAt(0.01f).OnComplete(DeactivateThis);
            // With flyTime 6, the shell fires at 6 / 3 * 2 = 4 seconds.
            StartCoroutine(ShootShell(flyTime / 3f * 2f));
        }
        
        IEnumerator ShootShell(float time) {
            yield return new WaitForSeconds(time);
            AudioController.PlaySound("vistrel_protivnic", AudioController.StreamGroup.FX, 0.75f);
            Instantiate(enemyMBShell, transform.position, Quaternion.identity);
        }
        
        private void DeactivateThis(){
            GameController.SpaceShooterLevelController.instance.AddGameScore(1);
            MockingbirdShipsPoolManager.instance.DeactivateMockingBird(transform);
        }

        private void OnTriggerEnter2D(Collider2D other){
            if (other.CompareTag("LaserShell") || other.name.StartsWith("RageRocket")){
                // The explosion is placed at the projectile's position, not the ship's.
                explosionsPM.ActivateEffect(other.transform.position);
                AudioController.PlaySound(Random.value <= 0.5f ? "vzriv_1" : "vzriv_2");
                DeactivateThis();
            }
        }
    }
}
