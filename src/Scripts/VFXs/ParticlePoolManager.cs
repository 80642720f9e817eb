/*
 * Keeps a growing pool of particle elements under this object and activates a free one at a
 * requested position, creating new ones on demand up to a cap.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Platformer
{
    public class ParticlePoolManager : MonoBehaviour
    {
        public GameObject particlePrefab;
        public int limitParticleAmount = 3;

        private List<IElementInPool> pullParticles = new List<IElementInPool>();

        private void Start()
        {
            // Existing children with an IElementInPool component seed the pool.
            foreach (Transform child in transform)
            {
                var element = child.GetComponent<IElementInPool>();
                if (element != null)
                {
                    pullParticles.Add(element);
                }
            }
        }

        public bool ActivateOne(Vector3 worldPosition)
        {
            if (pullParticles.Count > 0)
            {
                foreach (var element in pullParticles)
                {
                    if (!element.IsNowAlive())
                    {
                        element.Activate(worldPosition);
                        return true;
                    }
                }

                // Example with limitParticleAmount 3: with 3 busy elements a fourth is created,
                // and with 4 busy the call returns false, so the pool can reach limit + 1.
                if (pullParticles.Count > limitParticleAmount)
                {
                    return false;
                }
            }

            InstantiateOne().Activate(worldPosition);
            return true;
        }

        private IElementInPool InstantiateOne()
        {
            var newInstance = Instantiate(particlePrefab, transform);
            var result = newInstance.GetComponent<IElementInPool>();
            pullParticles.Add(result);
            return result;
        }
    }
}
