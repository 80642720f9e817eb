/*
 * Pools laser shells kept as this object's children. Awake deactivates all of them as the inactive
 * list. ActivateLaserShell takes the front one, places and rotates it, and starts its controller.
 * DeactivateLaserShell returns a shell to the back, so the longest-idle shell is reused first.
 * Instance is set in Awake and cleared in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceShooter
{
    public class LaserShellsPoolManager : MonoBehaviour
    {
        public static LaserShellsPoolManager Instance;

        private List<Transform> _activeShells;
        private List<Transform> _inactiveShells;

        private void OnDestroy()
        {
            Instance = null;
        }

        private void Awake()
        {
            Instance = this;
            _activeShells = new List<Transform>();
            _inactiveShells = new List<Transform>();
            foreach (Transform shell in transform)
            {
                _inactiveShells.Add(shell);
                shell.gameObject.SetActive(false);
            }
        }

        public void ActivateLaserShell(Vector3 spawnPos, Vector2 direction)
        {
            // When none is free, the pool grows by cloning the first active shell. This needs at
            // least one shell in the pool.
            if (_inactiveShells.Count == 0)
            {
                GameObject shell = Instantiate(_activeShells[0].gameObject, Vector2.zero, Quaternion.identity);
                // The clone is taken while active and must be hidden until it is handed out below.
                shell.SetActive(false);
                shell.transform.SetParent(transform);
                _inactiveShells.Add(shell.transform);
            }

            Transform shellTr = _inactiveShells[0];
            _inactiveShells.Remove(shellTr);
            _activeShells.Add(shellTr);
            shellTr.position = spawnPos;
            // the shell's sprite points up, as the turret does
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90f;
            shellTr.eulerAngles = new Vector3(0, 0, angle);
            shellTr.GetComponent<LaserShellController>().Activate(direction);
        }

        public void DeactivateLaserShell(Transform shell)
        {
            _activeShells.Remove(shell);
            _inactiveShells.Add(shell);
            shell.gameObject.SetActive(false);
        }
    }
}
