/*
 * Drives the bottom info panel of the space map. Show accepts at most one call per second, and its
 * behaviour depends on the object type. It starts OpenPanelDelay, which slides the panel up,
 * triggers the animator, subscribes HidePanel to the disabler touch, stores currentInfo, fills the
 * icons and runs a per-type callback that plays voice lines. HidePanel reverses the slide, stops
 * the voice and unsubscribes. LoadScene and LoadSceneContinuation record the attack target, fill
 * TableOfResults from currentInfo and load the scene. Voice playback shares currSoundPlayed so
 * that only one line plays at a time.
 */
using System;
using System.Collections;
using DG.Tweening;
using Platformer;
using FenveFen;
using SpaceMap.Chests;
using UnityEngine;
using UnityEngine.UI;


namespace SpaceMap
{
    public class BotMidPanel : MonoBehaviour
    {
        /// <summary>
        /// One planet entry in the elements list, with an icon, a second sprite to swap in, and a
        /// light overlay.
        /// </summary>
        [Serializable]
        public class ElementCountainerOnPanel
        {
            [SerializeField]
            private GameObject elementObject;

            [SerializeField]
            private Image elementImage;

            [SerializeField]
            private Sprite toggleElementsSprite;

            [SerializeField]
            private Image lightImage;

            public Scenes planetScene;

            [SerializeField]
            private bool isActive;

            public void OpenPlanet()
            {
                elementObject.SetActive(true);
            }

            /// <summary>
            /// Swaps the two sprites instead of overwriting, so a later change back restores the
            /// first one. Example: isActive false and the planet is now done, so the sprites swap
            /// and isActive becomes true; the next call does nothing.
            /// </summary>
            public void SetEnableDonePlanet()
            {
                bool donePlanet = SaveManager.IsPlanetDone(planetScene);

                if (isActive == donePlanet)
                {
                    return;
                }

                isActive = donePlanet;

                Sprite previousSprite = elementImage.sprite;
                elementImage.sprite = toggleElementsSprite;
                toggleElementsSprite = previousSprite;
            }

            /// <summary>
            /// Only alpha changes, so the overlay keeps its tint.
            /// </summary>
            public void SetEnableLight(bool isEnabled)
            {
                Color lightColor = lightImage.color;

                if (isEnabled)
                {
                    lightColor.a = 1f;
                }else
                {
                    lightColor.a = 0f;
                }

                lightImage.color = lightColor;
            }
        }

        public Button continueButton;
        public TouchPanelEvent panelDisabler;
        public Text playButtonText;

        [Header("Planet info")]
        public Animator infoPanelAnimator;
        public Image planetImage;
        public Image infoIcon1;
        public Image infoIcon2;
        public GameObject voiceVisualObject;

        [SerializeField]
        [Header("Elements list")]
        private ElementCountainerOnPanel[] elementsOnPanel;

        /// <summary>
        /// Set at the start of OpenPanelDelay and cleared by HidePanel; HidePanel does nothing
        /// while it is false.
        /// </summary>
        private bool IsEnable;
        private float defaultPositionY;

        /// <summary>
        /// Assigned only after the slide-up finishes, so until then it holds the previous object,
        /// or null before the first Show.
        /// </summary>
        private IPanelInfoHandler currentInfo;

        /// <summary>
        /// Chooses restart or start wording, the analytics label, and which voice DelayOpenPlanet
        /// plays.
        /// </summary>
        private bool isCanCountinue;
        /// <summary>
        /// Earliest Time.time at which IsPossibleAction accepts again; SelectPlanet also reads it.
        /// </summary>
        private float timeNextControlAction;
        /// <summary>
        /// Name of the voice clip now playing; empty means none.
        /// </summary>
        private string currSoundPlayed = string.Empty;

        void Start()
        {
            // Rest position of the hidden panel; HidePanel slides back to it and OpenPanelDelay
            // offsets from it.
            defaultPositionY = transform.localPosition.y;

            UpdateAvailabilityElements();
        }

        public void Show(IPanelInfoHandler panelInfo)
        {
            if (!IsPossibleAction())
            {
                return;
            }

            infoPanelAnimator.gameObject.SetActive(true);
            GUIManager.Instance.PanelIsOpen = true;

            switch (panelInfo.GetObjectType())
            {
                case ObjectType.Planet:
                    SetOutline(panelInfo);

                    StartCoroutine(OpenPanelDelay(panelInfo, DelayOpenPlanet));

                    continueButton.gameObject.SetActive(true);

                    // The continue button is clickable only when a continuation exists, and the
                    // play button then reads as restart.
                    isCanCountinue = SaveManager.IsAContinuation(panelInfo.GetTargetScene());
                    if (isCanCountinue)
                    {
                        continueButton.interactable = true;
                        playButtonText.text = LocalizationManager.GetString("btn_restart");
                    }else
                    {
                        continueButton.interactable = false;
                        playButtonText.text = LocalizationManager.GetString("play_btn");
                    }
                    
                    break;

                // Satellites and asteroids never continue, so the continue button is hidden.
                case ObjectType.Satelite:
                    isCanCountinue = false;
                    SetOutline(panelInfo);

                    StartCoroutine(OpenPanelDelay(panelInfo, DelayOpenSatelite));
                    playButtonText.text = LocalizationManager.GetString("btn_attack");
                    continueButton.gameObject.SetActive(false);

                    break;
                case ObjectType.Asteroids:
                    isCanCountinue = false;
                    
                    StartCoroutine(OpenPanelDelay(panelInfo, DelayOpenAsteroids));

                    playButtonText.text = LocalizationManager.GetString("btn_attack");
                    continueButton.gameObject.SetActive(false);

                    break;
            }
        }



        /// <summary>
        /// Runs only while the panel is open, so repeated touches are harmless.
        /// </summary>
        public void HidePanel()
        {
            if (IsEnable)
            {
                if (currentInfo.GetObjectType() == ObjectType.Planet)
                {
                    HideLightElementOnPanel();
                    CancelInvoke("PlaySecondSoundPlanet");
                }

                // Removing the handler balances the += in OpenPanelDelay, so subscriptions do not
                // pile up over repeated opens.
                panelDisabler.OnTouch -= HidePanel;
                IsEnable = false;

                // Stops any slide tween still running on this transform before sliding down.
                DOTween.Kill(transform);

                AudioController.StopSound(currSoundPlayed);
                DeactivateVoice();

                infoPanelAnimator.SetTrigger("HideTrigg");

                // PanelIsOpen stays true until the slide down completes.
                transform.DOLocalMoveY(defaultPositionY, 0.8f).OnComplete(() =>
                {
                    GUIManager.Instance.PanelIsOpen = false;
                    infoPanelAnimator.gameObject.SetActive(false);
                });

                // Indicators are reset for every type except asteroids.
                if (currentInfo.GetObjectType() != ObjectType.Asteroids) {
                    currentInfo.GetIndicators ().SetDefault ();
                }
            }
        }

        /// <summary>
        /// Records the target, fills the results table and loads the scene, then logs analytics
        /// last. Analytics errors are caught and logged so they cannot interrupt the load that has
        /// already started.
        /// </summary>
        public void LoadScene()
        {
            if (currentInfo == null)
            {
                return;
            }

            SaveManager.SetCurrentAttackObject(currentInfo.GetName());

            SetTableOfResults();

            LoadPlatformer.Load(currentInfo.GetTargetScene());

            try
            {
                // The label reads like StartLevel:IcePlanet_Start, or starts with RestartLevel
                // when a continuation existed.
                AnalyticsManager.LogEvent(AnalyticsEvents.PlayerAction,
                    string.Format("{0}:{1}", isCanCountinue ? "RestartLevel" : "StartLevel", currentInfo.GetTargetScene()));
            }catch(Exception e)
            {
                Debug.LogError("Catch return: LoadScene Analytics\n" + e);
            }
        }

        /// <summary>
        /// Same order as LoadScene, but it loads the saved continuation and logs ContinueLevel.
        /// </summary>
        public void LoadSceneContinuation()
        {
            SaveManager.SetCurrentAttackObject(currentInfo.GetName());

            SetTableOfResults();

            LoadPlatformer.LoadContinuation(currentInfo.GetTargetScene());

            try
            {
                AnalyticsManager.LogEvent(AnalyticsEvents.PlayerAction,
                    string.Format("ContinueLevel:{0}", currentInfo.GetTargetScene()));
            }catch(Exception e)
            {
                Debug.LogError("Catch return: LoadSceneContinuation Analytics\n" + e);
            }
        }

        /// <summary>
        /// Ignored when the game state has not reached progressID. The throttle time is only read
        /// here, not advanced.
        /// </summary>
        public void SelectPlanet(int progressID)
        {
            if ((int)GameManager.Instance.State < progressID)
            {
                return;
            }

            if (timeNextControlAction < Time.time)
            {
                HidePanel();

                GameManager.Instance.MapManager.ShowPanelPlanet((ProgresStates)progressID);
            }
        }

        /// <summary>
        /// Example: at Time.time 10 with a stored 0 it returns true and stores 11; a call at 10.5
        /// returns false.
        /// </summary>
        private bool IsPossibleAction()
        {
            if (timeNextControlAction < Time.time)
            {
                timeNextControlAction = Time.time + 1f;
                return true;
            }

            return false;
        }

        private void SetOutline(IPanelInfoHandler panelInfo)
        {
        }

        /// <summary>
        /// Planets give a rare chest, icon 1 as the saved friend and the weapon tied to the scene,
        /// or no weapon if it is already unlocked. Other types give a basic chest with no friend or
        /// weapon.
        /// </summary>
        private void SetTableOfResults()
        {
            TableOfResults tableOfResults = TableOfResults.Instance;

            if (currentInfo.GetObjectType() == ObjectType.Planet)
            {
                tableOfResults.SetChestType(ChestType.Rare);

                tableOfResults.SetSavedFriend(currentInfo.GetInfoIcon1());

                AttackType unlockWeapon = AttackType.None;

                // Each of the five planet start scenes maps to one weapon; any other scene keeps
                // None.
                switch (currentInfo.GetTargetScene())
                {
                    case Scenes.IcePlanet_Start:
                        unlockWeapon = AttackType.LaserGun;
                        break;

                    case Scenes.JunglePlanet_Forest:
                        unlockWeapon = AttackType.Howitzer;
                        break;

                    case Scenes.LavaPlanet_Start:
                        unlockWeapon = AttackType.Flamethrower;
                        break;

                    case Scenes.WaterPlanet_Start:
                        unlockWeapon = AttackType.Shotgun;
                        break;

                    case Scenes.StonePlanet_Outdoors:
                        unlockWeapon = AttackType.Accelerator;
                        break;
                }

                if (SaveManager.IsUnlockWeapon(unlockWeapon))
                {
                    tableOfResults.SetUnlockWeapon(AttackType.None, null);
                }else
                {
                    tableOfResults.SetUnlockWeapon(unlockWeapon, currentInfo.GetInfoIcon2());
                }
            }else
            {
                tableOfResults.SetChestType(ChestType.Basic);

                tableOfResults.SetSavedFriend(null);

                tableOfResults.SetUnlockWeapon(AttackType.None, null);

            }
        }

        private void DelayOpenSatelite() {
            PlaySound ("cf-2");
        }

        private void DelayOpenAsteroids() {
            PlaySound ("cf-2");
        }

        /// <summary>
        /// Lights the matching element first. With a continuation and no voice playing, one clip
        /// plays and PlaySecondSoundPlanet is scheduled after it. Otherwise the clip depends on the
        /// scene.
        /// </summary>
        private void DelayOpenPlanet()
        {
            Scenes currScenes =  currentInfo.GetTargetScene();

            EnableLightElementOnPanel(currScenes, true);

            if (isCanCountinue)
            {
                if (string.IsNullOrEmpty(currSoundPlayed))
                {
                    // PlaySound returns the clip length, so the second line starts as the first
                    // ends.
                    Invoke("PlaySecondSoundPlanet", PlaySound("cf-7"));
                }
            }else
            {
                switch (currScenes)
                {
                    case Scenes.IcePlanet_Start:
                        PlaySound("cf-6");
                        break;
                    case Scenes.JunglePlanet_Forest:
                        PlaySound("cf-8");
                        break;
                    case Scenes.LavaPlanet_Start:
                        PlaySound("cf-9");
                        break;
                    case Scenes.WaterPlanet_Start:
                        PlaySound("cf-10");
                        break;
                    case Scenes.StonePlanet_Outdoors:
                        PlaySound("cf-11");
                        break;
                }
            }
        }

        /// <summary>
        /// Scheduled at the end of each clip; clearing currSoundPlayed lets the next PlaySound go
        /// ahead.
        /// </summary>
        private void DeactivateVoice()
        {
            voiceVisualObject.SetActive(false);
            currSoundPlayed = string.Empty;
        }

        private void PlaySecondSoundPlanet()
        {
            PlaySound("cf-3");
        }

        /// <summary>
        /// Requesting the clip already playing returns 0 without restarting it; a different clip
        /// stops the current one. Cancelling the pending DeactivateVoice keeps an old timer from
        /// hiding the visual mid-clip. Example: clip A of 3 s at t 0, then B of 4 s at t 1, so A
        /// stops and the visual hides at t 5.
        /// </summary>
        private float PlaySound(string nameSound)
        {
            if (!string.IsNullOrEmpty(currSoundPlayed))
            {
                if (nameSound == currSoundPlayed)
                {
                    return 0f;
                }else
                {
                    AudioController.StopSound(currSoundPlayed);
                }
            }

            voiceVisualObject.SetActive(true);

            currSoundPlayed = nameSound;

            CancelInvoke("DeactivateVoice");

            float lenghtClip = AudioController.PlaySound(nameSound, AudioController.StreamGroup.FX);

            Invoke("DeactivateVoice", lenghtClip);

            return lenghtClip;
        }

        /// <summary>
        /// Plays the open sound and a 15-unit vibration.
        /// </summary>
        private void PlaySoundOpenPanel()
        {
            AudioController.PlaySound("SpaceMap_WidowOpen", AudioController.StreamGroup.FX);

            Vibration.Vibrate(15);
        }

        /// <summary>
        /// Called from Start to match each element's sprite to its saved done state.
        /// </summary>
        private void UpdateAvailabilityElements()
        {
            for (int i = 0; i < elementsOnPanel.Length; i++)
            {
                elementsOnPanel[i].SetEnableDonePlanet();
            }
        }

        /// <summary>
        /// Only the first element with that scene is changed.
        /// </summary>
        private void EnableLightElementOnPanel(Scenes planetScene, bool isEnabled)
        {
            foreach (var elements in elementsOnPanel)
            {
                if (elements.planetScene == planetScene)
                {
                    elements.SetEnableLight(isEnabled);
                    break;
                }
            }
        }

        /// <summary>
        /// Shows the element object of the first entry matching the scene.
        /// </summary>
        public void OpenPlanetElementOnPanel(Scenes planetScene)
        {
            foreach (var elements in elementsOnPanel)
            {
                if (elements.planetScene == planetScene)
                {
                    elements.OpenPlanet();
                    break;
                }
            }
        }

        private void HideLightElementOnPanel()
        {
            foreach (var elements in elementsOnPanel)
            {
                elements.SetEnableLight(false);
            }
        }

        /// <summary>
        /// The animator object is flattened to zero height before the slide. The slide rises by
        /// 17.18% of the GUI height, e.g. about 329.9 units for a height of 1920, and waits to
        /// finish before the animator and data are set.
        /// </summary>
        private IEnumerator OpenPanelDelay(IPanelInfoHandler panelInfo, System.Action callback)
        {
            DOTween.Kill(transform);

            PlaySoundOpenPanel();

            IsEnable = true;

            infoPanelAnimator.transform.localScale = new Vector3(1, 0, 1);
            yield return transform.DOLocalMoveY(defaultPositionY + (GUIManager.Instance.rectTransform.sizeDelta.y*0.1718f), 0.8f).WaitForCompletion();

            infoPanelAnimator.SetTrigger("ShowTrigg");

            // Subscribed only after the slide, so touches during the slide do not hide the panel.
            panelDisabler.OnTouch += HidePanel;
            currentInfo = panelInfo;

            planetImage.sprite = panelInfo.GetIcon();

            infoIcon1.sprite = panelInfo.GetInfoIcon1();
            infoIcon2.sprite = panelInfo.GetInfoIcon2();

            if (callback != null)
            {
                callback();
            }
        }
    }
}
