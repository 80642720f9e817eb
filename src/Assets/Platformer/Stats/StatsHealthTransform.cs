/*
 * Acts as the StatsSystem's health indicator by scaling a bar Transform along one axis to the
 * health fraction.
 */
using UnityEngine;

namespace Platformer.Stats
{
    public class StatsHealthTransform : MonoBehaviour, IHealthIndicatorHandler
    {
        [Header("Only scaled health transform")]
        [SerializeField] protected Transform healthBarTran;
        [SerializeField] protected bool scaleYBarTran;

        void Awake()
        {
            GetComponent<StatsSystem>().HealthIndicator = this;
        }

        public void UpdateHealthBar(bool isIncreasedHealt, float healthPercent)
        {
            // Only one axis follows healthPercent, and the other two are reset to 1 on every
            // update. For example, 0.25 with scaleYBarTran set gives a scale of (1, 0.25, 1).
            if (scaleYBarTran)
            {
                healthBarTran.localScale = new Vector3(1, healthPercent, 1);
            }
            else
            {
                healthBarTran.localScale = new Vector3(healthPercent, 1, 1);
            }
        }
    }
}
