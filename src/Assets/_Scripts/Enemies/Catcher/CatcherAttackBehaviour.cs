/*
 * Moves the catcher enemy left and damages the player's ship when it passes between the upper and
 * lower parts. All work happens in AttackFixedUpdate, and only while both parts are alive. A hit
 * costs 1 damage and then blocks further damage for 1 second. The enemy disables itself once it
 * passes -spawnPosX. AttackOnEnable restores both parts and readiness for reuse, and
 * SetAreTwoPartsAliveFalse stops movement and attacks.
 */
using DG.Tweening;
using UnityEngine;

namespace SpaceFly.Enemies.Catcher
{
    public class CatcherAttackBehaviour : MonoBehaviour, IAttackBehaviour
    {
        [SerializeField] private Transform target;

        [SerializeField] private float spawnPosX = 10f;
        [SerializeField] private Transform _upperPartTransform;
        [SerializeField] private Transform _lowerPartTransform;
        [SerializeField] private Transform _rightPartTransform;
        [SerializeField] private Transform _leftPartTransform;

        /// <summary>
        /// Cooldown in seconds after each hit before the catcher can damage again.
        /// </summary>
        private float _timeForControllingDamage = 1f;

        private float _spawnPosY;
        private float _prevSpawnPosY;

        private float _movementSpeed;

        private bool _isReadyToAttack;
        private bool _areTwoPartsAlive;

        public void AttackAwake(float fireRate, float movementSpeed)
        {
            _movementSpeed = movementSpeed;
        }

        public void AttackOnEnable()
        {
            AudioController.PlaySound(Random.value <= 0.5f ? "prilet_korablya_protivnica" : "zvuk_proletaushego_korablya_random", AudioController.StreamGroup.FX, 0.85f);

            _isReadyToAttack = true;
            _areTwoPartsAlive = true;

            _upperPartTransform.gameObject.SetActive(true);
            _lowerPartTransform.gameObject.SetActive(true);
        }

        public void AttackOnDisable()
        {
            _isReadyToAttack = false;
        }

        public void AttackFixedUpdate()
        {
            if (_areTwoPartsAlive)
            {
                // Moves at _movementSpeed units per second in the object's local left direction.
                transform.Translate(Vector2.left * Time.fixedDeltaTime * _movementSpeed);
                if (_isReadyToAttack)
                {
                    // A hit needs the target within 0.1 units of the upper part horizontally and
                    // vertically between the lower and upper parts.
                    if (Mathf.Abs(target.position.x - _upperPartTransform.position.x) <= 0.1f)
                    {
                        if (target.position.y <= _upperPartTransform.position.y)
                        {
                            if (target.position.y >= _lowerPartTransform.position.y)
                            {
                                var targetShip = target.GetComponent<SpaceShipController>();
                                targetShip.MakeDamage(1);
                                _isReadyToAttack = false;
                                // Restores readiness after the cooldown, so one pass cannot deal
                                // damage on every physics step.
                                DOVirtual.DelayedCall(_timeForControllingDamage, delegate
                                {
                                    _isReadyToAttack = true;
                                });
                            }
                        }
                    }
                }
                // With the default spawnPosX of 10, the catcher switches off once x drops below
                // -10.
                if (transform.position.x < -spawnPosX)
                {
                    gameObject.SetActive(false);
                }
            }
        }

        public bool GetIsReadyToAttack()
        {
            return _isReadyToAttack;
        }

        public void SetAreTwoPartsAliveFalse()
        {
            _areTwoPartsAlive = false;
        }

        public void AttackStart()
        {
        }
    }
}
