/*
 * Panel for a satellite's crystal miner. OpenCountainer binds it to one IPanelInfoHandler and
 * hooks the miner's OnTickTimer to RefreshCrystalMining, so each tick updates the timer and the
 * slider. HidePanel and rebinding unhook it. Grabbing hands the world time to the miner, and
 * restarting reloads the satellite's level.
 */
using UnityEngine;
using UnityEngine.UI;
using Platformer;
using System;

namespace SpaceMap
{
    public class SatelateCrystalsUI : MonoBehaviour
    {
        [SerializeField] Button grabCrystalsButton;
        [SerializeField] Text availableCrystal;
        [SerializeField] Text crystalTimer;
        [SerializeField] Slider crystalProgresSlider;

        IPanelInfoHandler currentInfo;

        public void OpenCountainer(IPanelInfoHandler currentInfo)
        {
            // Clears the previous miner's callback, so it stops writing into this panel once
            // another object is shown.
            if (this.currentInfo != null)
            {
                this.currentInfo.GetMiner().OnTickTimer = null;
            }

            this.currentInfo = currentInfo;
            gameObject.SetActive(true);
            CalculateProgress();
            // A miner at its maximum needs no ticks, so no callback is attached.
            if (currentInfo.GetMiner().IsMaximumAmount())
            {
                currentInfo.GetMiner().OnTickTimer = null;
            }
            else
            {
                currentInfo.GetMiner().OnTickTimer = RefreshCrystalMining;
            }
        }


        public void HidePanel()
        {
            if (currentInfo == null)
            {
                return;
            }

            currentInfo.GetMiner().OnTickTimer = null;
            CancelInvoke("CrystallAmound");
            gameObject.SetActive(false);
        }

        public void AddToTotal()
        {
            Miner miner = currentInfo.GetMiner();

            // The grab may run later, once WorldTime has its offset, while the panels close at
            // once.
            WorldTime.Instance.GetCurrentTime(miner.OnGrabCrystals);
            GUIManager.Instance.HidePanels();
        }

        public void RestartSatelate()
        {
            if (currentInfo == null)
            {
                return;
            }

            SaveManager.SetCurrentAttackObject(currentInfo.GetName());
            TableOfResults.Instance
                .SetSavedFriend(null)
                .SetUnlockWeapon(AttackType.None,null)
                .SetChestType(Chests.ChestType.Basic);

            LoadPlatformer.Load(currentInfo.GetTargetScene());

            try
            {
                FenveFen.AnalyticsManager.LogEvent(FenveFen.AnalyticsEvents.PlayerAction, "PlayAgainSatelate:" + currentInfo.GetName());
            }
            catch (Exception e)
            {
                // Only logged: the scene load was already requested.
                Debug.LogError("Catch return: LoadScene Analytics\n" + e);
            }
        }

        void CalculateProgress()
        {
            Miner miner = currentInfo.GetMiner();

            miner.UpdateIndicatorAmount();
            // The grab button works only while at least one crystal is held.
            grabCrystalsButton.interactable= miner.NumOfCrystals > 0;
            availableCrystal.text = miner.GetTimeFormat();

            if (miner.IsMaximumAmount())
            {
                crystalProgresSlider.value = 1;
                crystalTimer.text = string.Empty;
            }
        }


        private void RefreshCrystalMining(int minutes, int seconds, int maxMinutes)
        {
            crystalTimer.text = string.Format("{0:00}:{1:00}", minutes, seconds);
            // Example: 15 of 60 minutes left gives 1 - 15/60 = 0.75.
            crystalProgresSlider.value = 1 - (float)minutes / maxMinutes;

            // When the timer reads maxMinutes:00, the full cycle length, the count and the button
            // are recalculated.
            if (seconds == 0 && minutes == maxMinutes)
            {
                CalculateProgress();
            }
        } 
    }
}
