/*
 * Pools enemy shells that travel along a given world direction. ActivateShell takes the first idle
 * one, applies the stored damage, places and rotates it, and passes the direction to
 * EnemyShellController, which shows and moves it; DeactivateShell returns and hides it. Damage
 * comes from SetShellTDamage, and Instance exposes the scene pool.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceFly
{
    public class EnemyShellsTPoolManager : MonoBehaviour
    {
        public static EnemyShellsTPoolManager Instance;

        private List<Transform> activeShells;
        private List<Transform> inactiveShells;

        private int _shellDamage;
        
        private void OnDestroy()
        {
            Instance = null;
        }

        private void Awake()
        {
            Instance = this;
            activeShells = new List<Transform>();
            inactiveShells = new List<Transform>();
            foreach (Transform shell in transform) inactiveShells.Add(shell);
        }

        public void ActivateShell(Vector2 spawn, Vector2 direction)
        {
            if (inactiveShells.Count == 0)
            {
                GameObject shell = Instantiate(activeShells[0].gameObject, Vector2.zero, Quaternion.identity);
                shell.GetComponent<EnemyShellController>().SetShellDamage(GetShellTDamage());
                shell.SetActive(false);
                shell.transform.SetParent(transform);
                inactiveShells.Add(shell.transform);
            }

            Transform shellTr = inactiveShells[0];
            inactiveShells.Remove(shellTr);
            activeShells.Add(shellTr);
            shellTr.position = spawn;
            shellTr.GetComponent<EnemyShellController>().SetShellDamage(GetShellTDamage());
            // Same facing rule as the plain shell pool, so direction (0,1) gives 270; here the
            // turn only orients the sprite, since movement follows the stored direction in world
            // space.
            float angle = Vector3.Angle(direction, direction.y>0 ? Vector2.right : Vector2.left) + (direction.y > 0 ? 180 : -0);
            shellTr.transform.eulerAngles = new Vector3(0, 0, angle);
            // The type is not set here, so the shell's serialized shellType must be SHELL_T for it
            // to move and to come back to this pool.
            shellTr.GetComponent<EnemyShellController>().Activate(direction);
        }

        public void DeactivateShell(Transform shell)
        {
            activeShells.Remove(shell);
            inactiveShells.Add(shell);
            shell.gameObject.SetActive(false);
        }

        public void SetShellTDamage(int damage)
        {
            _shellDamage = damage;
        }

        public int GetShellTDamage()
        {
            return _shellDamage;
        }
    }
}
