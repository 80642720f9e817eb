/*
 * Moves one pooled enemy projectile, deals its damage and sends it back to its pool. A pool calls
 * one of the two Activate overloads, which sets the type or the direction and schedules Deactivate
 * after lifetime seconds. FixedUpdate moves the projectile each physics step according to its
 * type. Touching the player ship or an object tagged Saver spawns a purple explosion and
 * deactivates the projectile early. Deactivate picks the pool to return to from shellType.
 */
using SpaceFly.Enemies;
using UnityEngine;

namespace SpaceFly
{
    public class EnemyShellController : MonoBehaviour
    {
        private int _shellDamage;

        [SerializeField]
        private Enums.ShellType shellType;

        [SerializeField]
        private float lifetime;

        private Vector2 bombDirection;
        private Vector2 shellTDirection;
        private static int checkCounter;

        private float shellFlySpeed = 6f;
        private float bombFlySpeed = 8f;
        private float arrowFlySpeed = 12f;

        public void Activate(Enums.ShellType type)
        {
            shellType = type;
            // This overload leaves showing the object to the calling pool.
            Invoke("Deactivate", lifetime);
        }

        private void FixedUpdate()
        {
            switch (shellType)
            {
                case Enums.ShellType.SHELL:
                    // SHELL and ARROW move along their local left, so the rotation set by the pool
                    // picks the heading; each second a shell covers 6 units and an arrow 12.
                    transform.Translate(Vector2.left * Time.fixedDeltaTime * shellFlySpeed);
                    break;
                case Enums.ShellType.SHELL_T:
                    // SHELL_T moves in world space along the stored vector, so its speed is 6
                    // times that vector's length; a bomb moves along its own vector in local space
                    // at 8.
                    transform.Translate(shellTDirection * Time.fixedDeltaTime * shellFlySpeed, Space.World);
                    break;
                case Enums.ShellType.BOMB:
                    transform.Translate(bombDirection * Time.fixedDeltaTime * bombFlySpeed);
                    break;
                case Enums.ShellType.ARROW:
                    transform.Translate(Vector2.left * Time.fixedDeltaTime * arrowFlySpeed);
                    break;
            }

        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.GetComponent<SpaceShipController>() != null)
            {
                PurpleExplosionsPoolManager.Instance.ActivateExplosion(transform.position);
                Deactivate();
                SpaceShipController.Instance.MakeDamage(_shellDamage);
            }else if (other.CompareTag("Saver"))
            {
                PurpleExplosionsPoolManager.Instance.ActivateExplosion(transform.position);
                Deactivate();
            }
        }

        public void Activate(Vector2 direction)
        {
            // This overload keeps the serialized shellType, so the prefab's type decides whether
            // the direction is stored as a bomb's or a T-shell's.
            Invoke("Deactivate", lifetime);
            gameObject.SetActive(true);
            if (shellType == Enums.ShellType.BOMB)
            {
                transform.GetChild(0).GetComponent<ParticleSystem>().Play();
                bombDirection = direction;
            }else if (shellType == Enums.ShellType.SHELL_T)
            {
                shellTDirection = direction;
            }
        }

        private void Deactivate()
        {
            // Cancelling the pending lifetime call stops an early hit from causing a second return
            // later, after the pool may have reused the object.
            CancelInvoke();
            switch (shellType)
            {
                case Enums.ShellType.SHELL:
                    EnemyShellsPoolManager.Instance.DeactivateShell(transform);
                    break;
                case Enums.ShellType.SHELL_T:
                    EnemyShellsTPoolManager.Instance.DeactivateShell(transform);
                    break;
                case Enums.ShellType.ARROW:
                    EnemyArrowsPoolManager.Instance.DeactivateBubble(transform);
                    break;
                case Enums.ShellType.BOMB:
                    EnemyBombsPoolManager.Instance.DeactivateBomb(transform);
                    break;
            }
        }

        public void SetShellDamage(int damage)
        {
            _shellDamage = damage;
        }

        public int GetShellDamage()
        {
            return _shellDamage;
        }
    }
}
