/*
 * Pools popup text elements under a parent transform. ActivateOne reuses the first element in the
 * pool that is not alive. Only when every element is busy does it instantiate a new one from the
 * prefab, place it spawnYPosition units along local up, add it to the pool and activate it. The
 * pool only grows.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Platformer.Stats
{
    public class PopupTextGameCanvas : MonoBehaviour
    {
        [SerializeField] Transform textPoolParent;
        [SerializeField] GameObject textPrefab;
        [SerializeField] float spawnYPosition = -20;

        List<StatsPopupElement> poolElements = new List<StatsPopupElement>();

        public void ActivateOne(string text, Color textColor)
        {
            if(poolElements.Count > 0)
            {
                foreach(var element in poolElements)
                {
                    if (!element.IsNowAlive())
                    {
                        element.Activate(text, textColor);
                        return;
                    }
                }
            }

            InstantiateOne().Activate(text, textColor);
        }
        
        StatsPopupElement InstantiateOne()
        {
            // Instantiates under textPoolParent, so the pooled elements are its children.
            var newGO = Instantiate(textPrefab, textPoolParent);
            newGO.transform.localPosition = Vector2.up * spawnYPosition;
            var element = newGO.GetComponent<StatsPopupElement>();

            poolElements.Add(element);

            return element;
        }
    }
}
