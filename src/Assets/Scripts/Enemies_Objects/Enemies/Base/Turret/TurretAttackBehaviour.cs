/*
 * Handles the attack side of a turret enemy. Activate positions and enables it, and AttackOnEnable
 * records the spawn x and marks it ready. Each fixed step then zigzags the turret left and fires a
 * shell aimed at the player ship whenever accumulated time exceeds the fire rate. The turret
 * disables itself once it has travelled as far past x = 0 as it started on the other side.
 */
using UnityEngine;

namespace SpaceFly.Enemies.Turret
{
    public class TurretAttackBehaviour : MonoBehaviour, IAttackBehaviour
    {
        [SerializeField]
        private ParticleSystem flash;
        Vector2 _movementDirection;
        float _fireRate;
        float _movementSpeed;
        float _timeForFire;
        float _timeForMovementDirection;
        float spawnPosX;
        bool _isReadyToAttack;

        public void Activate(Vector2 position)
        {
            // Position is set before activation so that AttackOnEnable records the new x as
            // spawnPosX.
            transform.position = position;
            gameObject.SetActive(true);
        }

        public void AttackAwake(float fireRate, float movementSpeed)
        {
            _fireRate = fireRate;
            _movementSpeed = movementSpeed;
        }

        public void AttackOnEnable()
        {
            AudioController.PlaySound(Random.value <= .5f ? "prilet_korablya_protivnica" : "zvuk_proletaushego_korablya_random", AudioController.StreamGroup.FX, 0.85f);
            spawnPosX = transform.position.x;
            _isReadyToAttack = true;
        }

        public void AttackOnDisable()
        {
            _isReadyToAttack = false;
        }

        public void AttackFixedUpdate()
        {
            ControlMovement();
            ControlFire();
        }

        public bool GetIsReadyToAttack()
        {
            return _isReadyToAttack;
        }

        //-------METHODS-------

        //---Attack-section---
        void ControlMovement()
        {
            if (_isReadyToAttack)
            {
                // Two-second cycle: the first second moves down-left (-2, -2), the next moves
                // up-left (-2, 2), then the timer resets.
                if (_timeForMovementDirection > 1f)
                {
                    _movementDirection = new Vector2(-2f, 2f);
                    if (_timeForMovementDirection > 2f)
                    {
                        _timeForMovementDirection = 0f;
                    }
                }
                else
                {
                    _movementDirection = new Vector2(-2f, -2f);
                }

                transform.Translate(_movementDirection * Time.fixedDeltaTime * _movementSpeed);

                // Mirror of the spawn x: a turret spawned at x = 10 is disabled once x < -10.
                if (transform.position.x < -spawnPosX)
                {
                    gameObject.SetActive(false);
                }
                _timeForMovementDirection += Time.fixedDeltaTime;
            }
        }
        void ControlFire()
        {
            // Firing does not check the ready flag; with the fire rate of 4 from TurretController,
            // one aimed shell follows each stretch of just over 4 seconds.
            if (_timeForFire > _fireRate)
            {
                AudioController.PlaySound("vistrel_protivnic", AudioController.StreamGroup.FX, 0.75f);

                EnemyShellsTPoolManager.Instance.ActivateShell(transform.position, (SpaceShipController.Instance.transform.position - transform.position).normalized);
                flash.Play();
                _timeForFire = 0f;
            }
            _timeForFire += Time.fixedDeltaTime;
        }

        public void AttackStart()
        {
        }
    }

}
