/*
 * Shows damage numbers on an entity using a pool of popup elements. Start destroys the component
 * when damage display is off in GameSettings. Otherwise it subscribes to OnTakeDamage on this
 * object's StatsSystem, if there is one. Each hit becomes a minus sign followed by the damage
 * rounded to a whole number, yellow for critical hits and red otherwise. ActivateOne then shows it
 * on the first idle element, or adds a new element to the pool.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Platformer.Stats
{
    public class PopupTextOnEntity : MonoBehaviour
    {
        [SerializeField] protected Transform textPoolParent;
        [SerializeField] protected GameObject textPrefab;
        [SerializeField] protected float spawnYPosition = -20;

        [System.Obsolete("Deactivated now")]
        [SerializeField] protected bool isCoutPoints = true;

        protected List<StatsPopupElement> poolElements = new List<StatsPopupElement>();

        protected void Start()
        {
            if (!GameSettings.IsDmgEnabled())
            {
                Destroy(this);
                // Returning here keeps the component from subscribing after its destruction has
                // been requested.
                return;
            }

            SetEvent();
        }

        protected void SetEvent()
        {
            var selfStatsSystem = GetComponent<StatsSystem>();
            if (selfStatsSystem != null)
            {
                selfStatsSystem.OnTakeDamage += StatsSystem_OnTakeDamage;
            }
        }

        protected void StatsSystem_OnTakeDamage(StatsSystem.DamageEventHandler damageEventHandler)
        {
            // The "0" format rounds to a whole number; for example, 12.6 damage shows as "- 13".
            ActivateOne(string.Format("- {0:0}", damageEventHandler.damageTaken), damageEventHandler.isCriticalDamage ? Color.yellow : Color.red, damageEventHandler.isCriticalDamage);
        }

        public void ActivateOne(string text, Color textColor, bool isCritical = false)
        {
            if (poolElements.Count > 0)
            {
                // Scans in order of creation, so older elements are reused first.
                for(int i = 0; i < poolElements.Count; i++)
                {
                    var element = poolElements[i];

                    if (!element.IsNowAlive())
                    {
                        element.Activate(text, textColor, isCritical);
                        return;
                    }
                }
            }

            InstantiateOne().Activate(text, textColor, isCritical);
        }

        public void FlipText(bool isDefault)
        {
            var scale = textPoolParent.localScale;
            // Mirrors the whole text parent while keeping its size. For example, scale.x of -2
            // with isDefault true becomes 2, and with isDefault false becomes -2.
            scale.x = Mathf.Abs(scale.x) * (isDefault ? 1 : -1);

            textPoolParent.localScale = scale;
        }

        protected StatsPopupElement InstantiateOne()
        {
            // Passing false keeps the prefab's local transform relative to the parent instead of
            // its world position.
            var newGO = Instantiate(textPrefab, textPoolParent, false);
            newGO.transform.localPosition = Vector2.up * spawnYPosition;
            var element = newGO.GetComponent<StatsPopupElement>();

            poolElements.Add(element);

            return element;
        }

        [System.Obsolete("Deactivated now")]
        protected void ShowPointsAmount()
        {
        }


    }
}
