/*
 * Acts as a clickable asteroid-belt marker on the space map. It opens and hides itself once game
 * progress has passed its start state, opens the info panel when tapped, and pulses its light to
 * draw attention. Only one indication coroutine runs at a time, lasting eight seconds or until
 * StopIndicate clears IsIndicate. Its IPanelInfoHandler answers give the panel fixed values: never
 * conquered, always under attack, and no outline, miner or indicators.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using FenveFen;

namespace SpaceMap
{
    public class AsteroidsBelt : MonoBehaviour, IPointerClickHandler, IPanelInfoHandler
    {
        public string asteroNumber;
        public Light light;
        public GameObject lightSprites;
        public Sprite iconSprite;
        public Sprite infoSprite1;
        public Sprite infoSprite2;
        public Scenes TargetScene;

        public bool IsIndicate { get; private set; }
        public bool IsOpen { get; private set; }

        void Start()
        {
            // The belt name selects which progress state to compare against. A belt already past
            // its start is opened and then deactivated, so it no longer shows on the map.
            if (asteroNumber == "Asteroids1" && GameManager.Instance.State > ProgresStates.Asteroid_1_start)
            {
                Open();
                gameObject.SetActive(false);
            }
            else
            {
                if (asteroNumber == "Asteroids2" && GameManager.Instance.State > ProgresStates.Asteroid_2_start)
                {
                    Open();
                    gameObject.SetActive(false);
                }
            }
        }

        /*
         * 
         * Возможно лучше это обрабатывать бы при создании обьекта,
       * но в это случае вероятно меньше проблем, чему не через какие-то свои события. 
       */
        public void OnPointerClick(PointerEventData eventData)
        {
            // Taps on a closed belt are ignored, as are touches the camera reads as a swipe, so
            // dragging the map does not open the panel.
            if (!IsOpen || GameManager.Instance.MainCamera.TouchCamera.touchType == TouchCamera.TouchType.IsSwipe)
            {
                return;
            }

            GUIManager.Instance.ShowPanel(this);
            Indicate(true);
        }

        public void Open()
        {
            IsOpen = true;
            lightSprites.SetActive(true);
        }

        public void Indicate(bool isInfinity = false)
        {
            if (IsIndicate)
            {
                return;
            }

            StopAllCoroutines();
            // isInfinity passes -1 as the end time, which IndicateAction reads as having no
            // deadline; otherwise indication ends 8 seconds from now.
            StartCoroutine(IndicateAction(isInfinity ? -1 : Time.time + 8));
        }

        public void StopIndicate()
        {
            IsIndicate = false;
        }

        IEnumerator IndicateAction(float timeEnd = -1)
        {
            IsIndicate = true;
            while (IsIndicate)
            {
                // PingPong sweeps the intensity from 0 to 6 and back over a 12-second cycle. The
                // deadline is checked after the yield, so at least one frame always runs, and
                // StopIndicate takes effect at the next check.
                light.intensity = Mathf.PingPong(Time.time, 6f);
                yield return null;

                if (timeEnd > 0 && timeEnd < Time.time)
                {
                    IsIndicate = false;
                }
            }
        }

        #region IPanelInfoHandler

        public ObjectType GetObjectType()
        {
            return ObjectType.Asteroids;
        }

        public bool IsWasConquered()
        {
            return false;
        }

        public Scenes GetTargetScene()
        {
            return TargetScene;
        }

        public string GetName()
        {
            return asteroNumber;
        }

        public Sprite GetIcon()
        {
            return iconSprite;
        }

        /// <summary>
        /// Returns null, as do GetMiner and GetIndicators, because a belt has none of these.
        /// </summary>
        public Image GetOutline()
        {
            return null;
        }

        public bool IsUnderAttack()
        {
            return true;
        }

        public Sprite GetInfoIcon1()
        {
            return infoSprite1;
        }

        public Sprite GetInfoIcon2()
        {
            return infoSprite2;
        }

        public Miner GetMiner()
        {
            return null;
        }

        public PlanetUIIndicators GetIndicators()
        {
            return null;
        }
        #endregion
    }
}
