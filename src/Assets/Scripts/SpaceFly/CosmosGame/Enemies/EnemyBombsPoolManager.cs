/*
 * Pools enemy bombs the same way as the other enemy pools. Children of this object start idle,
 * ActivateBomb places the first idle bomb at the spawn point and launches it along a direction,
 * and DeactivateBomb returns and hides it. Damage set here is applied to each bomb on launch, and
 * the static Instance exposes the one scene pool.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceFly
{
    public class EnemyBombsPoolManager : MonoBehaviour
    {
        public static EnemyBombsPoolManager Instance;

        [SerializeField]
        private float BombSpeed;

        private List<Transform> activeBombs;
        private List<Transform> inactiveBombs;

        private int _bombDamage;
        
        private void OnDestroy()
        {
            Instance = null;
        }

        private void Awake()
        {
            Instance = this;
            activeBombs = new List<Transform>();
            inactiveBombs = new List<Transform>();
            foreach (Transform shell in transform) inactiveBombs.Add(shell);
        }

        public void ActivateBomb(Vector2 spawn, Vector2 direction)
        {
            // An empty idle list is refilled by cloning the first active bomb at its current
            // position and rotation, with the clone's Rigidbody2D mass set to zero.
            if (inactiveBombs.Count == 0)
            {
                GameObject bomb = Instantiate(activeBombs[0].gameObject, activeBombs[0].transform.position, activeBombs[0].transform.rotation);
                bomb.GetComponent<EnemyShellController>().SetShellDamage(GetBombDamage());
                bomb.SetActive(false);
                inactiveBombs.Add(bomb.transform);
                bomb.transform.SetParent(transform);
                bomb.GetComponent<Rigidbody2D>().mass = 0;
            }

            Transform bombTr = inactiveBombs[0];
            inactiveBombs.Remove(bombTr);
            activeBombs.Add(bombTr);

            bombTr.position = spawn;
            // The bomb becomes visible inside EnemyShellController.Activate, which also starts its
            // particle effect and stores the direction.
            bombTr.GetComponent<EnemyShellController>().Activate(direction);
            bombTr.GetComponent<EnemyShellController>().SetShellDamage(GetBombDamage());
        }

        public void DeactivateBomb(Transform bomb)
        {
            activeBombs.Remove(bomb);
            inactiveBombs.Add(bomb);
            bomb.gameObject.SetActive(false);
        }

        public void SetBombDamage(int damage)
        {
            _bombDamage = damage;
        }

        public int GetBombDamage()
        {
            return _bombDamage;
        }
    }
}
