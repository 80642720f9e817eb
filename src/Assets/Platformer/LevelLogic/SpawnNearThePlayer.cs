/*
 * Places a row of pooled elements on the ground around the player and runs their per-frame logic.
 * Start collects the children that implement IElemUpdLogicHandler. Update calls UpdateLogic on
 * each alive element that asks for it. SpawnNearPlayer reuses the first element that is not alive,
 * or instantiates emergingCrystalPrefab as a new child when none is free, growing the pool.
 */
using UnityEngine;
using System.Collections.Generic;
using Platformer.LevelLogic;

namespace Platformer.LevelLogic
{
    public class SpawnNearThePlayer : MonoBehaviour
    {
        [SerializeField]
        private GameObject emergingCrystalPrefab;
        private LayerMask groundLayer;
        /// <summary>
        /// poolCount mirrors the size of poolElements so that Update's loop bound stays correct;
        /// InstantiateOne increments it with each addition.
        /// </summary>
        private int i, poolCount;
        List<IElemUpdLogicHandler> poolElements = new List<IElemUpdLogicHandler>();
        private RaycastHit2D[] groundCast = new RaycastHit2D[5];

        void Start()
        {
            groundLayer = LayerMask.GetMask("Ground");

            if (transform.childCount == 0)
                return;

            for (i = 0; i < transform.childCount; i++)
            {
                IElemUpdLogicHandler elem = transform.GetChild(i).GetComponent<IElemUpdLogicHandler>();
                if (elem != null)
                {
                    poolElements.Add(elem);
                }
            }
            poolCount = poolElements.Count;
        }

        void Update()
        {
            for (i = 0; i < poolCount; i++)
            {
                if (poolElements[i].IsNowAlive() && poolElements[i].IsRequiredUpdate())
                {
                    poolElements[i].UpdateLogic();
                }
            }
        }

        public void SpawnNearPlayer(int amount, float distance)
        {
            var pos = PlayerController.CurrentPlayer.transform.position;
            // The row starts amount/2 spacings to the left of the player. For example, a player at
            // x 10 with amount 4 and distance 2 gives x 6, 8, 10 and 12.
            pos.x -= distance * (amount / 2f);

            for (var i = 0; i < amount; i++)
            {
                Vector2 startRayPos = pos;
                Vector2 end = pos;
                end.y -= 30;
                // Searches up to 30 units straight down for ground. On a hit with a Ground-tagged
                // collider the element goes at the hit point; otherwise it stays at the player's
                // height.
                RaycastHit2D ray = Physics2D.Linecast(pos, end, groundLayer);            
                if(ray && ray.collider.CompareTag("Ground"))
                {
                    startRayPos = ray.point;
                }
                pos.x += distance;
                GetInstanceOne().Activate(startRayPos);
            }
        }

        public void DeactivateAll()
        {
            foreach(IElemUpdLogicHandler elem in poolElements)
            {
                if (elem.IsNowAlive())
                {
                    elem.Deactivate();
                }
            }
        }

        private IElemUpdLogicHandler GetInstanceOne()
        {
            // Returns the first element, in list order, that is not alive.
            foreach (IElemUpdLogicHandler elem in poolElements)
            {
                if (!elem.IsNowAlive())
                {
                    return elem;
                }
            }
            return InstantiateOne(emergingCrystalPrefab);
        }

        private IElemUpdLogicHandler InstantiateOne(GameObject elemetInstance)
        {
            GameObject instance = Instantiate(emergingCrystalPrefab, transform);
            IElemUpdLogicHandler elem = instance.GetComponent<IElemUpdLogicHandler>();
            poolElements.Add(elem);
            poolCount++;
            return elem;
        }
    }
}
