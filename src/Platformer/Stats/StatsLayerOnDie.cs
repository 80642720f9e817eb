/*
 * On the first death reported by the StatsSystem, moves this GameObject to the layer named
 * targetLayer. It then unsubscribes and destroys the component, so the change happens only once.
 */
using UnityEngine;

namespace Platformer.Stats
{
    [RequireComponent(typeof(StatsSystem))]
    public class StatsLayerOnDie : MonoBehaviour
    {
        public string targetLayer;

        void Awake()
        {
            GetComponent<StatsSystem>().OnDied += StatsLayerOnDie_OnDied;
        }

        void StatsLayerOnDie_OnDied(StatsSystem selfStats)
        {
            GetComponent<StatsSystem>().OnDied -= StatsLayerOnDie_OnDied;
            gameObject.layer = LayerMask.NameToLayer(targetLayer);
            Destroy(this);
        }
    }
}
