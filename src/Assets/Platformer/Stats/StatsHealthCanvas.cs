/*
 * Registers itself as the StatsSystem's health indicator and shows health as the fill amount of a
 * UI Image.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace Platformer.Stats
{
    [RequireComponent(typeof(StatsSystem))]
    public class StatsHealthCanvas : MonoBehaviour, IHealthIndicatorHandler
    {
        [SerializeField] protected Image healthImage;

        void Awake()
        {
            GetComponent<StatsSystem>().HealthIndicator = this;
        }

        /// <summary>
        /// The increase flag is ignored. healthPercent is written directly, and fillAmount keeps it
        /// within 0 to 1.
        /// </summary>
        public void UpdateHealthBar(bool isIncreasedHealt, float healthPercent)
        {
            healthImage.fillAmount = healthPercent;
        }
    }
}
