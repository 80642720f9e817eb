/*
 * Fires up to three pooled bomb projectiles at enemies near the player and keeps the bomb count in
 * saved prefs. Each scene load creates a fresh parent object and an empty pool, then a coroutine
 * pre-spawns three bombs over several frames. Apply checks the cooldown panel and player control,
 * finds enemies in a circle ahead of the player, and confirms each one with a raycast from the
 * player. It then starts a 3-second cooldown and sends one bomb per confirmed target, flagging
 * only the first bomb of the volley.
 */
using System.Collections.Generic;
using UnityEngine;
using Platformer.Attack;
using UnityEngine.SceneManagement;
using System.Collections;

namespace Platformer.UI {
    [RequireComponent(typeof(PanelCooldown))]
    public class LootBombshelAutoTarget : MonoBehaviour, ILootComponent {
        /// <summary>
        /// Pairs the raycast hit with the target component it resolved to, so each bomb receives
        /// both.
        /// </summary>
        public class TargetsForBomb {
            public RaycastHit2D hit;
            public ITargetForBomb target;

            public TargetsForBomb(RaycastHit2D hit, ITargetForBomb target) {
                this.hit = hit;
                this.target = target;
            }
        }

        /// <summary>
        /// Size of the overlap buffer; colliders beyond the first 10 in the circle are not
        /// considered.
        /// </summary>
        private const int sizeArrayTargets = 10;

        /// <summary>
        /// radius the circle
        /// </summary>
        public const float distanceBombshell = 20f;

        public GameObject bombPrefab;

        public LayerMask targetLayer, layerForRaycast;

        [SerializeField]
        private AudioClip[] bombActivate;

        private Transform       parentBombs;
        private List<IBombAttack> bombsPool;

        /// <summary>
        /// Reused on every search to avoid allocation; only the first entries, up to the count the
        /// overlap returns, are valid for the current call.
        /// </summary>
        private Collider2D[] targetsEnemyAttack = new Collider2D[sizeArrayTargets];

        private PanelCooldown panelCooldown;


        private void Awake() {
            panelCooldown = GetComponent<PanelCooldown>();
        }

        private void OnEnable() {
            SceneManager.sceneLoaded += SceneManager_sceneLoaded;
        }

        private void OnDisable() {
            SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
        }

        /// <summary>
        /// A new parent and an empty list replace the old ones on each load, so lookups only see
        /// bombs created since that load.
        /// </summary>
        private void SceneManager_sceneLoaded(Scene scene, LoadSceneMode loadMode) {
            parentBombs = new GameObject("Bombshells pool").GetComponent<Transform>();
            bombsPool = new List<IBombAttack>();
            StartCoroutine(PreInitiateBombshells());
        }

        /// <summary>
        /// Use bombshell
        /// </summary> 
        /// <returns>true if bombshell was found</returns>
        public bool Apply() {
            // Returning here skips both the target search and the cooldown.
            if (panelCooldown.IsCooldownNow || PlayerController.CurrentPlayer.PlayerHasNoControl())
                return false;

            Vector2 playerPosition = PlayerController.CurrentPlayer.transform.position;
            List<TargetsForBomb> targetsForBombs = GetMultipleTargetsInCircle(playerPosition);

            if (targetsForBombs.Count == 0)
                return false;

            // The cooldown starts only after at least one target was found, so a use that finds no
            // target costs nothing.
            panelCooldown.StartCooldown(3f);
            bool firstBomb = true;

            // A failure in the stats tracking must not stop the bombs from firing.
            try {
                //track progression, ignore if fails
                TableOfResults.Instance.AddUsedRocket(1);
            } catch { }

            for (int i = 0; i < targetsForBombs.Count; i++) {
                IBombAttack bombToActivate = GetBombToActivate();
                // Every bomb launches from the player position, and only the bomb for the first
                // target gets the first-bomb flag.
                bombToActivate.Activate(playerPosition, firstBomb);
                bombToActivate.Apply(targetsForBombs[i].target, targetsForBombs[i].hit);
                firstBomb = false;
            }

            return true;
        }

        /// <summary>
        /// Returns the first pooled bomb that reports it is not alive; if the scan reaches the last
        /// entry without finding one, a new bomb is created and appended.
        /// </summary>
        private IBombAttack GetBombToActivate() {
            IBombAttack result;

            if (bombsPool.Count == 0) {
                result = InstantiateNewBomb();
            } else {
                result = null;
                for (int i = 0; i < bombsPool.Count; i++) {
                    if (!bombsPool[i].IsNowAlive()) {
                        result = bombsPool[i];
                        break;
                    }

                    if (i == bombsPool.Count-1) {
                        result = InstantiateNewBomb();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Waits two frame ends and then spawns one bomb per frame, which spreads the instantiation
        /// over several frames.
        /// </summary>
        private IEnumerator PreInitiateBombshells() {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            for (int i = 0; i < 3; i++) {
                InstantiateNewBomb();
                yield return new WaitForEndOfFrame();
            }
        }

        private IBombAttack InstantiateNewBomb() {
            var bombGameObject = Instantiate(bombPrefab, parentBombs);
            var iBomb          = bombGameObject.GetComponent<IBombAttack>();
            bombsPool.Add(iBomb);

            return iBomb;
        }


        private List<TargetsForBomb> GetMultipleTargetsInCircle(Vector2 playerPosition) {
            // The circle center sits 4 units along x, scaled by the facing value; for example, a
            // player at (10,0) with facing -1 gives a center at (6,0).
            Vector2 circleCenter = playerPosition + Vector2.right * (4f * PlayerController.CurrentPlayer.GetPlayerFaceDirection());
            var targetsForBomb = new List<TargetsForBomb>();

            var countOfCircleTargets = Physics2D.OverlapCircleNonAlloc(circleCenter, distanceBombshell, targetsEnemyAttack, targetLayer);
            if (countOfCircleTargets > 0) {
                RayToTargetInCircle(targetsForBomb, playerPosition, countOfCircleTargets);
            }

            return targetsForBomb;
        }

        private void RayToTargetInCircle(List<TargetsForBomb> nearestTarget, Vector2 playerPosition, int countTargets) {
            for (int currTarget = 0; currTarget < countTargets; currTarget++) {
                // The list is capped at three targets, so the volley never exceeds three bombs.
                if (nearestTarget.Count == 3) //only 3 targets max
                    return;

                //Cast a ray towards the enemy
                Vector2 directionTowardsEnemy = (Vector2)targetsEnemyAttack[currTarget].transform.position - playerPosition;
                // The ray starts at the player, not at the circle center, and reaches at most 30
                // units; the first collider on layerForRaycast wins, so an obstacle in front of
                // the enemy blocks it.
                RaycastHit2D hit = Physics2D.Raycast(playerPosition,
                                                          directionTowardsEnemy,
                                                          30f, //max distance
                                                          layerForRaycast);
                if (hit && hit.transform.CompareTag("Enemy")) {
                    ITargetForBomb target = hit.transform.GetComponent<ITargetForBomb>();
                    if (target != null && !target.IsDied) {
                        bool isUniqueTarget = true;

                        // Several colliders can resolve to the same enemy, so duplicates are
                        // dropped to keep one bomb per target.
                        for (int i = 0; i < nearestTarget.Count; i++) {
                            if (nearestTarget[i].target == target) {
                                isUniqueTarget = false;
                                break;
                            }
                        }

                        if (isUniqueTarget) {
                            nearestTarget.Add(new TargetsForBomb(hit, target));
                        }
                    }
                }
            }
        }


        public string GetLootName() {
            return "Bombshell";
        }

        /// <summary>
        /// This item is always usable, and the cooldown check happens inside Apply instead.
        /// </summary>
        public bool IsCanNowUsed() {
            return true;
        }

        public bool IsNeedUseFirstItem() {
            return false;
        }

        /// <summary>
        /// if this component is selected (this UI button)
        /// </summary>
        public bool IsSelected() {
            return true;
        }

        /// <summary>
        /// The stored amount lives in SaveManager rather than on this component.
        /// </summary>
        public int LoadAmountPrefs() {
            return SaveManager.GetTotalBombshels();
        }

        /// <summary>
        /// Picking the item up needs no extra handling here.
        /// </summary>
        public void OnPickUp(int amount) {
        }

        public void SaveAmountPrefs(int currAmount) {
            SaveManager.SetTotalBombshels(currAmount);
        }

        public void SetObjectActive(bool isActive) {
            gameObject.SetActive(isActive);
        }
    }
}
