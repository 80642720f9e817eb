/*
 * Runs each registered IUpdateHandler. Every frame it renders live elements and runs their logic
 * when required, and each physics step it runs their physics. Elements that report themselves not
 * alive are dropped during Update, and Start registers the direct children carrying the interface.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Platformer
{
    public class UpdateManager : MonoBehaviour
    {
        /* Небольшой менеджер для объектов, которые используют обновлениме.*/

        protected int i;
        protected int arrayCount;

        protected List<IUpdateHandler> updateElement = new List<IUpdateHandler>();

        protected void Start()
        {
            i = 0;
            arrayCount = 0;
            for(;i < transform.childCount; i++)
            {
                IUpdateHandler item = transform.GetChild(i).GetComponent<IUpdateHandler>();
                if (item != null)
                {
                    AddElement(item);
                }
            }
        }

        protected void Update()
        {
            // The index advances only for live elements. Removing a dead one shifts the next into
            // slot i, so with A, B and C where B is dead, C is still handled in the same pass.
            for(i=0;i < arrayCount; )
            {
                if (updateElement[i].IsNowAlive())
                {
                    updateElement[i].RendererUpdate();
                    if (updateElement[i].IsRequiredUpdate())
                    {
                        updateElement[i].UpdateLogic();
                    }
                    i++;
                }
                else
                {
                    updateElement.RemoveAt(i);
                    arrayCount--;
                }
            }
        }

        protected void FixedUpdate()
        {
            for(i=0;i < arrayCount; i++)
            {
                // Dead elements are skipped here but removed only by Update.
                if (updateElement[i].IsNowAlive() && updateElement[i].IsRequiredUpdate())
                {
                    updateElement[i].UpdatePhisic();
                }
            }
        }

        public void AddElement(IUpdateHandler element)
        {
            updateElement.Add(element);
            arrayCount++;
        }


        public void RemoveElement(IUpdateHandler element)
        {
            updateElement.Remove(element);
            arrayCount--;
        }

    }
}
