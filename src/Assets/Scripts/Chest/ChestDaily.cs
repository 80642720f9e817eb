/*
 * Drives the daily chest button: a two-hour cooldown measured from a saved open time, a countdown
 * text and an animator flag that marks the chest as ready. On Start it asks WorldTime for the
 * current time, and CheckTimeCooldownChest either enables the button or seeds hourValue and
 * minuteValue and starts a repeating UpdateTimer tick. Each tick decrements the two values
 * locally, and DecreaseHourValue carries them over until it calls ChestIsDoneCooldown. OpenChest
 * hands a Heroic chest to ChestsSystem, stores the new open time and restarts the countdown at
 * 01:59.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceMap.Chests
{
    public class ChestDaily : MonoBehaviour
    {
        private const int HourCooldownChest = 2;

        [SerializeField] private Text timerField;
        [SerializeField] private Button chestButton;
        [SerializeField] private Animator animator;

        /// <summary>
        /// Shown as two digits each: hours and minutes while isLessThanAnHour is false, then
        /// minutes and seconds once it is true.
        /// </summary>
        private int hourValue;
        private int minuteValue;
        private bool isLessThanAnHour;
        private bool isReadyForOpen;

        private void Start()
        {
            WorldTime.Instance.GetCurrentTime(CheckTimeCooldownChest);
        }

        public void OpenChest()
        {
            // isChestAlready is true while the chest panel object is active, so no second chest is
            // handed out while one is open or still closing.
            if (GUIManager.Instance.chestsSystem.isChestAlready)
                return;

            if (isReadyForOpen)
            {
                GUIManager.Instance.chestsSystem.GetAChest(ChestType.Heroic);
                WorldTime.Instance.GetCurrentTime(SetDailyChestOpenTime);
                isReadyForOpen = false;
                isLessThanAnHour = false;

                chestButton.interactable = false;
                // Starting at 2 and decrementing once gives 01:59 with minute ticks, the display
                // right after a fresh open.
                hourValue = HourCooldownChest;
                DecreaseHourValue(false);
                StartUpdateTimer();
                animator.SetBool("isReadyForOpen", isReadyForOpen);
                RefreshVisualTime();
            }
        }

        private void SetDailyChestOpenTime(DateTime currDateTime)
        {
            SaveManager.SetDailyChestOpenTime(currDateTime);
            WorldTime.Instance.ChestPushOpenTime = currDateTime + new TimeSpan(HourCooldownChest, 0, 0);
        }

        private void StartUpdateTimer()
        {
            timerField.gameObject.SetActive(true);
            // Cancelling first keeps a single repeating tick alive when the mode switches.
            CancelInvoke("UpdateTimer");
            // In the under-an-hour mode the two values mean minutes and seconds, so the tick is
            // one second instead of sixty.
            float time = isLessThanAnHour ? 1 : 60;
            InvokeRepeating("UpdateTimer", time, time);
        }

        private void UpdateTimer()
        {
            minuteValue--;

            if (minuteValue < 0)
                DecreaseHourValue(true);

            RefreshVisualTime();
        }

        private void CheckTimeCooldownChest(DateTime currTime)
        {
            // The time arrives through a callback, and a destroyed component compares equal to
            // false in Unity, so the handler stops if the button is already gone.
            if (!this)
                return;

            DateTime dailyOpenTime = SaveManager.GetDailyChestOpenTime();
            DateTime dailyOpenCooldown;
            TimeSpan cooldown = new TimeSpan(HourCooldownChest, 0, 0);

            // A saved value of DateTime.MinValue is treated as no record: the current time is
            // stored, so the first cooldown runs from now.
            if (dailyOpenTime == DateTime.MinValue)
            {
                dailyOpenCooldown = currTime + cooldown;
                SaveManager.SetDailyChestOpenTime(currTime);
            }
            else
            {
                dailyOpenCooldown = dailyOpenTime + cooldown;
            }

            WorldTime.Instance.ChestPushOpenTime = dailyOpenCooldown;

            if (currTime > dailyOpenCooldown)
            {
                ChestIsDoneCooldown();
            }
            else
            {
                TimeSpan cooldownTime = dailyOpenCooldown - currTime;
                // Example: 1h30m left gives Hours 1, so 01:30 with minute ticks; 45m20s left gives
                // Hours 0, so 45:20 with second ticks.
                isLessThanAnHour = cooldownTime.Hours <= 0;

                if (isLessThanAnHour)
                {
                    hourValue = cooldownTime.Minutes;
                    minuteValue = cooldownTime.Seconds;
                }
                else
                {
                    hourValue = cooldownTime.Hours;
                    minuteValue = cooldownTime.Minutes;
                }

                isReadyForOpen = false;
                chestButton.interactable = false;
                RefreshVisualTime();
                StartUpdateTimer();
            }
        }

        private void RefreshVisualTime()
        {
            timerField.text = string.Format("{0:00}:{1:00}", hourValue, minuteValue);
        }

        private void ChestIsDoneCooldown()
        {
            CancelInvoke("UpdateTimer");
            timerField.gameObject.SetActive(false);
            isReadyForOpen = true;
            WorldTime.Instance.ChestPushOpenTime = DateTime.MinValue;
            chestButton.interactable = true;
            animator.SetBool("isReadyForOpen", isReadyForOpen);
        }

        /// <summary>
        /// Runs when minuteValue drops below zero, and once from OpenChest. When hourValue reaches
        /// 0 in hour mode, it switches to minute:second mode at 59:59 and, when called from a tick,
        /// restarts the timer at one second. In that mode the cooldown ends once the first value
        /// drops below zero.
        /// </summary>
        private void DecreaseHourValue(bool isStartTimer)
        {
            hourValue--;
            if (hourValue == 0)
            {
                if (!isLessThanAnHour)
                {
                    isLessThanAnHour = true;
                    if (isStartTimer)
                        StartUpdateTimer();
                    hourValue = 59;
                }
            }
            else if (hourValue < 0 && isLessThanAnHour)
            {
                ChestIsDoneCooldown();
                return;
            }
            minuteValue = 59;
        }
    }
}
