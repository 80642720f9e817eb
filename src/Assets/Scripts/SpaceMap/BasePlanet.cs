/*
 * Serves as the base for clickable planet markers on the space map. Subclasses state their object
 * type and supply a miner, while the base handles opening, the tap that shows the info panel, and
 * the panel menu. A tap on an open planet that is not a swipe stops camera motion, shows the panel
 * and moves the camera to PanelCameraPositionX; one second later GameManager.IsOnPlanet is set.
 * Tapping while already on a planet resets camera zoom and position first.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using FenveFen;

namespace SpaceMap
{
    public abstract class BasePlanet : MonoBehaviour, IPointerClickHandler, IPanelInfoHandler
    {
        public Scenes SceneToLoad;
        public Sprite iconSprite;
        public Sprite infoIcon1;
        public Sprite infoIcon2;
        public float PanelCameraPositionX;
        public string NAME;
        public bool withSmallSpaceship;
        public PlanetUIIndicators planetIndicators;

        protected bool wasCouquered;
        /// <summary>
        /// Set only by Open here; while it is false, both taps and ShowPanel do nothing.
        /// </summary>
        protected bool isOpenedPlanet;
        
        public abstract ObjectType GetObjectType();

        public abstract Miner GetMiner();

        public void ShowPanel()
        {
            if (!isOpenedPlanet)
            {
                return;
            }

            SetConqueredColor(wasCouquered);
            
            GUIManager.Instance.ShowPanel(this);
            GameManager.Instance.MainCamera.SetOnPlanetPanel(PanelCameraPositionX);
            // Delayed by one second. A new tap cancels a still-pending call before rescheduling,
            // so only the latest tap's timer fires.
            Invoke("SetIsOnPlanet", 1f);
        }

        public virtual void Open()
        {
            isOpenedPlanet = true;
            planetIndicators.OpenPlanet();
            // The attack effect shows only while the planet is unconquered.
            planetIndicators.SetActiveAttackEffect(!wasCouquered);
        }

        void SetIsOnPlanet()
        {
            GameManager.Instance.IsOnPlanet = true;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            CameraManager cameraMng = GameManager.Instance.MainCamera;
            if (!isOpenedPlanet || cameraMng.TouchCamera.touchType == TouchCamera.TouchType.IsSwipe)
            {
                return;
            }
            else
            {
                GameManager game = GameManager.Instance;
                if (game.IsOnPlanet || !isOpenedPlanet)
                {
                    game.ResetCamerasZoomAndPosition();
                }

                CancelInvoke("SetIsOnPlanet");
                game.StopCamerasZoomAndMoving();
                ShowPanel();
            }
        }

        /// <summary>
        /// Satellites switch to the crystals menu once conquered and show the attack menu before
        /// that; every other object type always shows the attack menu.
        /// </summary>
        protected void SetConqueredColor(bool wasConquered)
        {
            if (GetObjectType() == ObjectType.Satelite)
            {
                if (wasCouquered)
                {
                    planetIndicators.SetCrystalsMenu();
                }
                else
                {
                    planetIndicators.SetAttackMenu();
                }
            }
            else
            {
                planetIndicators.SetAttackMenu();
            }

        }

        #region IPanelInfoHandler

        public bool IsWasConquered()
        {
            return wasCouquered;
        }

        public Scenes GetTargetScene()
        {
            return SceneToLoad;
        }

        public string GetName()
        {
            return NAME;
        }

        public Sprite GetIcon()
        {
            return iconSprite;
        }

        public Sprite GetInfoIcon1()
        {
            return infoIcon1;
        }

        public Sprite GetInfoIcon2()
        {
            return infoIcon2;
        }

        public PlanetUIIndicators GetIndicators()
        {
            return planetIndicators;
        }
        #endregion
    }
}
