/*
 * Central controller for the space-map UI, reached through the static Instance. It routes tapped
 * map objects to the top or bottom info panel, opens the top panel's shops and upgrade views,
 * shows the crystal counter, and plays the crystal particles and sound. Escape presses arrive
 * through the static KeyListener event, which it joins in Start and leaves in OnDestroy. While a
 * chest is open, both Escape and ShowPanel defer to the chest system.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SpaceMap.Chests;
using System;

namespace SpaceMap
{
    public class GUIManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so it is null before this object wakes and after
        /// it is destroyed.
        /// </summary>
        public static GUIManager Instance;
        [SerializeField] Text TotalCrystals;
        [SerializeField] ParticleSystem crystalsFallParticle;
        [SerializeField] ParticleSystem crystalsPickUpParticle;
        [SerializeField] UnityEngine.AudioClip crystalsSound;

        public BotMidPanel botMidPanel;
        public TopMidPanel topMidPanel;
        public ChestsSystem chestsSystem;

        public RectTransform rectTransform { get; private set; }

        private bool panelIsOpen;
        private GraphicRaycaster graphicRaycaster;
        private AudioSource crystalsAudioSource;


        private void Awake()
        {
            Instance = this;
            rectTransform = GetComponent<RectTransform>();
            graphicRaycaster = GetComponent<GraphicRaycaster>();
            // Sets the physics step to 0.02 s (50 steps per second) and the time scale to 1, so
            // the map runs at normal speed once loaded.
            Time.fixedDeltaTime = 1 / 50f;
            Time.timeScale = 1;
        }

        private void Start()
        {
            KeyListener.OnKeyPressed += KeyListener_OnKeyPressed;
        }


        private void OnDestroy()
        {
            Instance = null;
            // Leaves the static event; otherwise the event would go on calling this handler on a
            // destroyed object.
            KeyListener.OnKeyPressed -= KeyListener_OnKeyPressed;
        }

      
        /// <summary>
        /// Escape first closes an open chest. Only when no chest is open does it save and go to the
        /// main menu.
        /// </summary>
        private void KeyListener_OnKeyPressed(KeyCode key)
        {
            if (key == KeyCode.Escape)
            {
                if (chestsSystem.isChestAlready)
                {
                    chestsSystem.CloseChest();
                }
                else
                {
                    GoToMainMenu();
                }
            }
        }


        public void GoToMainMenu()
        {
            SaveManager.SaveData();
            FenveFen.SceneLoader.Instance.SwitchToScene(FenveFen.Scenes.MainMenu);
        }

      
        public bool PanelIsOpen { get { return panelIsOpen; } set { panelIsOpen = value; } }

        /// <summary>
        /// Tests only this canvas's GraphicRaycaster, and any hit at the point counts as over the
        /// UI. Graphics on other canvases are not tested.
        /// </summary>
        public bool IsPointerOnUI(Vector2 mousePosition)
        {
            PointerEventData pointerData = new PointerEventData(null) { position = mousePosition };
            List<RaycastResult> raycastResults = new List<RaycastResult>();
            graphicRaycaster.Raycast(pointerData, raycastResults);
            return raycastResults.Count > 0;
        }

        /// <summary>
        /// An increase uses the pick-up effect and a decrease the fall effect, and the other effect
        /// is stopped first, so the two never play together.
        /// </summary>
        public void EnableCrystalVisual(bool isEnabled, bool isIncrease)
        {
            if (isIncrease)
            {
                crystalsFallParticle.Stop();
                EnableCrystalVisual(isEnabled, crystalsPickUpParticle);
            }
            else
            {
                crystalsPickUpParticle.Stop();
                EnableCrystalVisual(isEnabled, crystalsFallParticle);
            }
        }


        /// <summary>
        /// Enabling does nothing while the particle already plays, so repeated calls don't restart
        /// the sound. The first enable starts the sound and keeps its source. If a source is still
        /// held, as during a fade-out, DOKill cancels the fade together with its OnComplete, and
        /// the volume returns to the settings value. Disabling fades to zero over 0.5 s, then stops
        /// the sound and drops the reference.
        /// </summary>
        public void EnableCrystalVisual(bool isEnabled, ParticleSystem particleCrystal)
        {
            if (isEnabled)
            {
                if (particleCrystal.isPlaying)
                {
                    return;
                }

                particleCrystal.Play();

                if (crystalsAudioSource == null)
                {
                    try
                    {
                        AudioController.PlaySound(crystalsSound, out crystalsAudioSource, AudioController.StreamGroup.FX);
                    }
                    catch(Exception e)
                    {
                        // An audio failure is only logged, leaving the particle playing with no
                        // source kept.
                        Debug.LogError("Catch return: AudioController\n" + e);
                    }
                }
                else
                {
                    crystalsAudioSource.DOKill();
                    crystalsAudioSource.volume = GameSettings.GetSoundsVol();
                }
            }
            else
            {
                particleCrystal.Stop();
                if (crystalsAudioSource)
                {
                    crystalsAudioSource.DOFade(0, 0.5f).OnComplete(() =>
                   {
                       crystalsAudioSource.Stop();
                       crystalsAudioSource.clip = null;
                       crystalsAudioSource = null;
                   });
                }
            }
        }


        /// <summary>
        /// Zero or negative totals show an empty label.
        /// </summary>
        public void SetTotalCrystals(int amount)
        {
            if (amount > 0)
            {
                TotalCrystals.text = amount.ToString();
            }
            else
            {
                TotalCrystals.text = string.Empty;
            }
        }

        /// <summary>
        /// A spaceship, or a satellite already conquered, goes to the top panel. Every other
        /// object, including an unconquered satellite, goes to the bottom panel. The other panel is
        /// hidden first.
        /// </summary>
        public void ShowPanel(IPanelInfoHandler panelInfo)
        {
            if (chestsSystem.isChestAlready)
                return;
            GameManager.Instance.MapManager.DisableLightsIndicating();
            ObjectType type = panelInfo.GetObjectType();
            if (type == ObjectType.Spaceship ||
                (type == ObjectType.Satelite && panelInfo.IsWasConquered()))
            {
                botMidPanel.HidePanel();
                topMidPanel.Show(panelInfo);
            }
            else
            {
                topMidPanel.HidePanel();
                botMidPanel.Show(panelInfo);
            }
        }


        public void HidePanels()
        {
            GameManager.Instance.MapManager.DisableLightsIndicating();
            botMidPanel.HidePanel();
            topMidPanel.HidePanel();
        }

        public void OpenShopHeals()
        {
            botMidPanel.HidePanel();
            topMidPanel.ShowShopBonuses();
        }

        public void OpenCrystalsShop()
        {
            botMidPanel.HidePanel();
            topMidPanel.ShowCrystalShop();
        }

        public void OpenSpaceshipUpgrades()
        {
            botMidPanel.HidePanel();
            topMidPanel.ShowSpaceShipUpgrade();
        }

        public void OpenSettings()
        {
            botMidPanel.HidePanel();
            topMidPanel.ShowSettings();
        }

        public void OpenChest()
        {
            chestsSystem.GetAChest(ChestType.Rare);
            panelIsOpen = true;
        }

        public void ShowReward()
        {
            // Stops a named sound before the reward shows, then closes both panels.
            AudioController.StopSound("cf-4");
            RewardetManager.ShowReward();
            HidePanels();
        }
    }
}
