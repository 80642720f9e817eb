/*
 * When the StatsSystem on this object raises OnDied, every object in objectsActivate is set active
 * or inactive according to setEnable. With activateOnce set, this happens only on the first death.
 */
using UnityEngine;

namespace Platformer.Stats
{
    [RequireComponent(typeof(StatsSystem))]
    public class StatsActivatorOnDie : MonoBehaviour
    {
        public GameObject[] objectsActivate;
        public bool activateOnce;
        public bool setEnable = true;

        void Awake()
        {
            GetComponent<StatsSystem>().OnDied += StatsActivatorOnDie_OnDied;
        }

        void StatsActivatorOnDie_OnDied(StatsSystem selfStats)
        {
            foreach(var objectToActivate in objectsActivate)
            {
                objectToActivate.SetActive(setEnable);
            }

            if (activateOnce)
            {
                // The handler unsubscribes before the component destroys itself, so a later death
                // event cannot reach it.
                GetComponent<StatsSystem>().OnDied -= StatsActivatorOnDie_OnDied;
                Destroy(this);
            }
        }
    }
}
