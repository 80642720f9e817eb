/*
 * Drives the bomber's entry, hovering and shooting. On enable it places the ship off to the right,
 * tweens it over 2 s to targetOffsetX at the player's height, and after arrival starts an endless
 * chain of random vertical moves. Attacks begin one second after arrival. The owner must call
 * AttackAwake first to cache the rigidbody and rates, then AttackOnEnable each spawn,
 * AttackFixedUpdate every physics step and AttackOnDisable on hide. Each shot fans several bombs
 * leftward from bombSpawn, with the count and angles set by the current modification stage.
 */
using SpaceFly.GameController;

using UnityEngine;

using DG.Tweening;
using SpaceFly;

namespace SpaceFly.Enemies.Bomber
{
    public class BomberAttackBehaviour : MonoBehaviour, IAttackBehaviour
    {
        [SerializeField] private Transform bombSpawn;
        [SerializeField] private ParticleSystem flash;

        /// <summary>
        /// The x the bomber settles at; it spawns 6 units further right.
        /// </summary>
        [SerializeField] private float targetOffsetX = 5;

        private Rigidbody2D rigidBody2D;

        private float fireRate;
        private float movementSpeed;
        private float timeShoot;
        /// <summary>
        /// Captured once in AttackAwake as the reference for "normal speed" in AttackFixedUpdate.
        /// </summary>
        private float originTimeScale;

        private bool isReadyToAttack;
        
        public void AttackAwake(float fireRate, float movementSpeed)
        {
            rigidBody2D = GetComponent<Rigidbody2D>();
            this.fireRate = fireRate;
            this.movementSpeed = movementSpeed;
            this.originTimeScale = Time.timeScale;
        }

        public void AttackOnEnable()
        {
            AudioController.PlaySound(Random.value <= 0.5f ? "prilet_korablya_protivnica" : "zvuk_proletaushego_korablya_random", AudioController.StreamGroup.FX);
            isReadyToAttack = false;
            // With the default offset of 5, the bomber appears at (11, 0) and then flies in.
            transform.position = new Vector2(targetOffsetX + 6, 0);
            
            // The ship's y is sampled once here; the bomber does not follow later ship movement
            // during entry.
            rigidBody2D.DOMove(new Vector2(targetOffsetX, SpaceShipController.Instance.transform.position.y), 2f).OnComplete(SetIsReadyToAttackTrue);
        }

        public void AttackOnDisable()
        {
            // Kills tweens on both the rigidbody and the transform, so the entry and wander chains
            // stop while hidden.
            rigidBody2D.DOKill();

            transform.DOKill();
        }

        public void AttackFixedUpdate()
        {
            // Fires only after more than fireRate seconds have accumulated and the entry delay is
            // over. For example, with 2.5 s at a 0.02 s step, that is the 126th counted step.
            if (fireRate < timeShoot && isReadyToAttack)
            {
                ShootShells();
                timeShoot = 0;
            }

            // Time counts only while timeScale stays within ±0.1 of its AttackAwake value. For
            // example, with an original of 1, a timeScale of 0.95 counts but 0.5 does not, so slow
            // motion freezes the fire timer.
            if ((Time.timeScale > originTimeScale - 0.1f) && (Time.timeScale < originTimeScale + 0.1f))
            {
                timeShoot += Time.fixedDeltaTime;
            }
        }

        public bool GetIsReadyToAttack()
        {
            return isReadyToAttack;
        }
        
        private void ShootShells()
        {
            flash.Play();

            // Without SpaceFlyController the default three-bomb fan is used.
            if (SpaceFlyController.instance)
            {
                switch (SpaceFlyController.instance.GetComponent<EnemiesModificationController>().modificationStage)
                {
                    case EnemiesModificationController.EnemiesModification.STAGE1:
                        // Directions are normalized so each bomb gets a unit vector. For example,
                        // (-1, 0.3) becomes about (-0.958, 0.287).
                        EnemyBombsPoolManager.Instance.ActivateBomb(bombSpawn.position, new Vector2(-1, -0.3f).normalized);
                        EnemyBombsPoolManager.Instance.ActivateBomb(bombSpawn.position, new Vector2(-1, 0).normalized);
                        EnemyBombsPoolManager.Instance.ActivateBomb(bombSpawn.position, new Vector2(-1, 0.3f).normalized);
                        break;
                    case EnemiesModificationController.EnemiesModification.STAGE2:
                        EnemyBombsPoolManager.Instance.ActivateBomb(bombSpawn.position, new Vector2(-1, -0.3f).normalized);
                        EnemyBombsPoolManager.Instance.ActivateBomb(bombSpawn.position, new Vector2(-1, 0).normalized);
                        EnemyBombsPoolManager.Instance.ActivateBomb(bombSpawn.position, new Vector2(-1, 0.3f).normalized);
                        break;
                    case EnemiesModificationController.EnemiesModification.STAGE3:
                        // Later stages widen the fan: four bombs here, and five in STAGE4 and
                        // STAGE5.
                        EnemyBombsPoolManager.Instance.ActivateBomb(bombSpawn.position, new Vector2(-1, -0.4f).normalized);
                        EnemyBombsPoolManager.Instance.ActivateBomb(bombSpawn.position, new Vector2(-1, -0.15f).normalized);
                        EnemyBombsPoolManager.Instance.ActivateBomb(bombSpawn.position, new Vector2(-1, 0.15f).normalized);
                        EnemyBombsPoolManager.Instance.ActivateBomb(bombSpawn.position, new Vector2(-1, 0.4f).normalized);
                        break;
                    case EnemiesModificationController.EnemiesModification.STAGE4:
                        EnemyBombsPoolManager.Instance.ActivateBomb(bombSpawn.position, new Vector2(-1, -0.45f).normalized);
                        EnemyBombsPoolManager.Instance.ActivateBomb(bombSpawn.position, new Vector2(-1, -0.2f).normalized);
                        EnemyBombsPoolManager.Instance.ActivateBomb(bombSpawn.position, new Vector2(-1, -0f).normalized);
                        EnemyBombsPoolManager.Instance.ActivateBomb(bombSpawn.position, new Vector2(-1, 0.2f).normalized);
                        EnemyBombsPoolManager.Instance.ActivateBomb(bombSpawn.position, new Vector2(-1, 0.45f).normalized);
                        break;
                    case EnemiesModificationController.EnemiesModification.STAGE5:
                        EnemyBombsPoolManager.Instance.ActivateBomb(bombSpawn.position, new Vector2(-1, -0.45f).normalized);
                        EnemyBombsPoolManager.Instance.ActivateBomb(bombSpawn.position, new Vector2(-1, -0.2f).normalized);
                        EnemyBombsPoolManager.Instance.ActivateBomb(bombSpawn.position, new Vector2(-1, -0f).normalized);
                        EnemyBombsPoolManager.Instance.ActivateBomb(bombSpawn.position, new Vector2(-1, 0.2f).normalized);
                        EnemyBombsPoolManager.Instance.ActivateBomb(bombSpawn.position, new Vector2(-1, 0.45f).normalized);
                        break;
                }
            }
            else
            {
                EnemyBombsPoolManager.Instance.ActivateBomb(bombSpawn.position, new Vector2(-1, -0.3f).normalized);
                EnemyBombsPoolManager.Instance.ActivateBomb(bombSpawn.position, new Vector2(-1, 0).normalized);
                EnemyBombsPoolManager.Instance.ActivateBomb(bombSpawn.position, new Vector2(-1, 0.3f).normalized);
            }
        }
        
        private void SetIsReadyToAttackTrue()
        {
            // Wandering begins at once, while attacks are allowed only after a further 1 s delay.
            DOVirtual.DelayedCall(1f, () => isReadyToAttack = true);
            ControlRandomMovementY();
        }
        
        private void ControlRandomMovementY()
        {
            // Ends the wander chain once the bomber is hidden.
            if (!gameObject.activeSelf)
            {
                return;
            }
            
            // Duration is distance over speed, keeping vertical speed constant. For example,
            // moving from y = 1 to y = -3 at speed 1 takes 4 s.
            float targetY = Random.Range(-4.0f, 4.0f);
            float distance = Mathf.Abs(transform.position.y - targetY);

            // Each move schedules the next on completion, so the chain runs until its tween is
            // killed or the object is inactive.
            rigidBody2D.DOMove(new Vector2(transform.position.x, targetY), distance / movementSpeed).OnComplete(() => ControlRandomMovementY());
        }

        public void AttackStart()
        {
        }
    }
}
