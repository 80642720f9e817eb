/*
 * Drives physics-rate updates for a group of IUpdatePhisicHandler objects. Awake collects the
 * handlers found on direct children, and FixedUpdate calls UpdatePhisic on each one whose
 * IsRequiredUpdate returns true. SetActive turns the whole group on or off and reactivates pooled
 * elements when it is switched on.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Platformer.LevelLogic
{
    public class ActivatorPhisicEnteties : MonoBehaviour
    {
        protected int i;
        /// <summary>
        /// Mirrors updateElement.Count, and stays correct only while elements are added and removed
        /// through AddElement and RemoveElement.
        /// </summary>
        protected int arrayCount;

        protected List<IUpdatePhisicHandler> updateElement = new List<IUpdatePhisicHandler>();

        protected void Awake()
        {
            i = 0;
            arrayCount = 0;
            while (i < transform.childCount)
            {
                // Only components on immediate children are found, not those on deeper
                // descendants.
                IUpdatePhisicHandler objectForAdd = transform.GetChild(i).GetComponent<IUpdatePhisicHandler>();
                if (objectForAdd != null)
                {
                    AddElement(objectForAdd);
                }
                i++;
            }
        }

        //Так нужен Physic, то от lag взаимодействия будут рабоатать не коректно
        protected void FixedUpdate()
        {
            i = 0;

            while (i < arrayCount)
            {
                if (updateElement[i].IsRequiredUpdate())
                {
                    updateElement[i].UpdatePhisic();
                }
                i++;
            }
        }

        public void SetActive(bool isActive)
        {
            // Disabling the component stops FixedUpdate, so nothing in the group updates while it
            // is inactive.
            this.enabled = isActive;

            if (isActive == true)
            {
                i = 0;
                while (i < arrayCount)
                {
                    var elementInPool = updateElement[i] as IElementInPool;
                    if (elementInPool != null)
                    {
                        elementInPool.Activate(Vector3.zero);
                    }
                    i++;
                }
            }
        }

        public void AddElement(IUpdatePhisicHandler element)
        {
            updateElement.Add(element);
            arrayCount++;
        }

        public void RemoveElement(IUpdatePhisicHandler element)
        {
            updateElement.Remove(element);
            arrayCount--;
        }
    }
}
