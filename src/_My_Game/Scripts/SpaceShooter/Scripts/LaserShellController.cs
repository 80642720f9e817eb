/*
 * Moves a pooled laser shot in a straight line each physics step. It returns the shot to
 * LaserShellsPoolManager after lifetime seconds, or earlier when it hits an Asteroid or EnemyShip
 * tagged collider, where it also triggers a pooled hit effect.
 */
using UnityEngine;

namespace SpaceShooter
{
    public class LaserShellController : MonoBehaviour
    {
        [SerializeField]
        private float lifetime = 2f;

        [SerializeField]
        private float flySpeed = 15f;

        private Vector2 _direction;

        public void Activate(Vector2 direction)
        {
            // Normalizing means flySpeed alone sets the speed: at 15 the shot moves 15 units per
            // second, whatever the length of direction.
            _direction = direction.normalized;
            gameObject.SetActive(true);
            Invoke("Deactivate", lifetime);
        }

        private void FixedUpdate()
        {
            transform.Translate(_direction * Time.fixedDeltaTime * flySpeed, Space.World);
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.CompareTag("Asteroid") || other.CompareTag("EnemyShip"))
            {
                if (LaserDestroyEffectPoolManager.Instance)
                {
                    LaserDestroyEffectPoolManager.Instance.ActivateExplosion(transform.position);
                }
                Deactivate();
            }
        }

        private void Deactivate()
        {
            // Cancels the timed Deactivate from Activate, so it does not fire later for a shot
            // that is already back in the pool.
            CancelInvoke();
            LaserShellsPoolManager.Instance.DeactivateLaserShell(transform);
        }
    }
}
