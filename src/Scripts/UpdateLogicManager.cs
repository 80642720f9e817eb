/*
 * Calls UpdateLogic each frame on registered IUpdateLogicHandler objects that report needing it.
 * Start registers the direct children carrying the interface, and other objects join or leave
 * through AddElement and RemoveElement.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Platformer
{
    public class UpdateLogicManager : MonoBehaviour
    {
        /* Небольшой менеджер для объектов, которые используют обновлениме логики.*/

        protected int i;
        /// <summary>
        /// Kept in step by AddElement and RemoveElement; this count, not the list's Count, bounds
        /// the Update loop.
        /// </summary>
        protected int arrayCount;

        protected List<IUpdateLogicHandler> updateElement = new List<IUpdateLogicHandler>();

        protected void Start()
        {
            i = 0;
            arrayCount = 0;
            for(;i < transform.childCount; i++)
            {
                // GetChild reaches only direct children, not deeper descendants.
                IUpdateLogicHandler item = transform.GetChild(i).GetComponent<IUpdateLogicHandler>();
                if (item != null)
                {
                    AddElement(item);
                }
            }
        }

        protected void Update()
        {
            for(i=0;i < arrayCount; i++)
            {
                if (updateElement[i].IsRequiredUpdate())
                {
                    updateElement[i].UpdateLogic();
                }
            }
        }

        public void AddElement(IUpdateLogicHandler element)
        {
            updateElement.Add(element);
            arrayCount++;
        }

        public void RemoveElement(IUpdateLogicHandler element)
        {
            updateElement.Remove(element);
            arrayCount--;
        }
    }
}
