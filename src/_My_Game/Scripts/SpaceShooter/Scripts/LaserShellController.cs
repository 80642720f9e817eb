// The game's own code (written for the port from its pool, LaserShellsPoolManager, and from what it hits: the asteroid
// handlers, MockingbirdController, EnemyRocketController, BonusHandler and CrystalController, which all react to a
// "LaserShell"-tagged collider): the station's laser shell. It flies straight in the direction it was shot; on hitting
// an asteroid or an enemy ship (the targets the rage rockets stop at as well) it flashes its hit effect and goes back to
// the pool, as it does when its lifetime is over. Bonuses, crystals and enemy rockets take the hit and let it fly on.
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
            CancelInvoke();
            LaserShellsPoolManager.Instance.DeactivateLaserShell(transform);
        }
    }
}
