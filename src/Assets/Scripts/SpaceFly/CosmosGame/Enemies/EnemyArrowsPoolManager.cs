/*
 * Keeps a reusable pool of enemy arrows. Awake takes every child of this object as an idle arrow,
 * ActivateArrow moves the first idle one to the spawn point and launches it, and DeactivateBubble
 * hands it back and hides it. The single scene pool is reached through the static Instance, which
 * is cleared on destroy. The arrow damage stored here is pushed onto each arrow when it is
 * launched.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceFly
{
    public class EnemyArrowsPoolManager : MonoBehaviour
    {
        public static EnemyArrowsPoolManager Instance;

        private List<Transform> activeShells;
        private List<Transform> inactiveShells;

        private int _arrowDamage;
        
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

        public void ActivateArrow(Vector2 spawn)
        {
            // When no idle arrow is left, a clone of the oldest active one is added to the idle
            // list; this needs the pool to have started with at least one child.
            if (inactiveShells.Count == 0)
            {
                GameObject shell = Instantiate(activeShells[0].gameObject, Vector3.zero, Quaternion.identity);
                shell.GetComponent<EnemyShellController>().SetShellDamage(GetArrowDamage());
                shell.SetActive(false);
                shell.transform.SetParent(transform);
                inactiveShells.Add(shell.transform);
            }

            Transform shellTr = inactiveShells[0];
            inactiveShells.Remove(shellTr);
            activeShells.Add(shellTr);
            shellTr.position = spawn;
            shellTr.GetComponent<EnemyShellController>().SetShellDamage(GetArrowDamage());
            shellTr.GetComponent<EnemyShellController>().Activate(Enums.ShellType.ARROW);
            shellTr.gameObject.SetActive(true);
        }

        public void DeactivateBubble(Transform shell)
        {
            activeShells.Remove(shell);
            inactiveShells.Add(shell);
            shell.gameObject.SetActive(false);
        }

        public void SetArrowDamage(int damage)
        {
            _arrowDamage = damage;
        }

        public int GetArrowDamage()
        {
            return _arrowDamage;
        }
    }
}
