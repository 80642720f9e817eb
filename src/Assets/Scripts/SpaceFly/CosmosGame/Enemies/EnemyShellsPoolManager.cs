/*
 * Pools straight-flying enemy shells. ActivateShell takes the first idle shell, gives it the
 * current damage, marks it as a SHELL, places it and turns it to face the requested direction,
 * then shows it; DeactivateShell returns and hides it. Children of this object start idle, and a
 * clone of the first active shell is added whenever the idle list runs out.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceFly
{
    public class EnemyShellsPoolManager : MonoBehaviour
    {
        public static EnemyShellsPoolManager Instance;

        private List<Transform> _activeShells;
        private List<Transform> _inactiveShells;
        private int _shellDamage;
        
        private void OnDestroy()
        {
            Instance = null;
        }

        private void Awake()
        {
            Instance = this;
            _activeShells = new List<Transform>();
            _inactiveShells = new List<Transform>();
            foreach (Transform shell in transform) _inactiveShells.Add(shell);
        }

        public void ActivateShell(Vector2 spawn, Vector2 direction)
        {
            if (_inactiveShells.Count == 0)
            {
                GameObject shell = Instantiate(_activeShells[0].gameObject, Vector2.zero, Quaternion.identity);
                shell.GetComponent<EnemyShellController>().SetShellDamage(GetShellDamage());
                shell.SetActive(false);
                shell.transform.SetParent(transform);
                _inactiveShells.Add(shell.transform);
            }

            Transform shellTr = _inactiveShells[0];
            _inactiveShells.Remove(shellTr);
            _activeShells.Add(shellTr);
            shellTr.GetComponent<EnemyShellController>().SetShellDamage(GetShellDamage());
            // Setting the type to SHELL here is what makes the shell move in FixedUpdate and
            // return to this pool when it deactivates.
            shellTr.GetComponent<EnemyShellController>().Activate(Enums.ShellType.SHELL);
            shellTr.position = spawn;
            // The shell flies along its local left, so the z angle turns that axis onto direction:
            // (-1,0) gives 0, (1,0) gives 180, (0,-1) gives 90, and (0,1) gives 90 against right
            // plus 180, so 270.
            float angle = Vector3.Angle(direction, direction.y>0 ? Vector2.right : Vector2.left) + (direction.y > 0 ? 180 : -0);
            shellTr.transform.eulerAngles = new Vector3(0, 0, angle);
            shellTr.gameObject.SetActive(true);
        }

        public void DeactivateShell(Transform shell)
        {
            _activeShells.Remove(shell);
            _inactiveShells.Add(shell);
            shell.gameObject.SetActive(false);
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
