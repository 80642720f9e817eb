/*
 * Counts the crystals a conquered satellite has produced since its last harvest, using the saved
 * mining date and a world time, up to MaxValue. After that catch-up, a one-second repeating timer
 * counts down to the next crystal and reports the remaining time through OnTickTimer. It adds a
 * crystal each time the countdown runs out. OnGrabCrystals pays out the count and restarts from
 * the given time.
 */
using System;
using UnityEngine;

namespace SpaceMap
{
    public class Miner : MonoBehaviour
    {
        public delegate void CrystalMiningIndicate(int minutes, int seconds, int maxMinutes);

        /// <summary>
        /// Cap on stored crystals; once it is reached the timer stops.
        /// </summary>
        public int MaxValue = 15;
        /// <summary>
        /// Minutes per crystal; expected to be positive because elapsed minutes are divided by it.
        /// </summary>
        public int minutesPerCrysttal;

        private BasePlanet satelite;

        private int minutesValue;
        private int secondsValue;

        public CrystalMiningIndicate OnTickTimer;
        public int NumOfCrystals { get; set; }

        private void Awake()
        {
            satelite = GetComponent<BasePlanet>();
        }

        public void ActivateSatelite()
        {
        }

        #region CalcualteMiningTime
        public void UpdateWorldTimer()
        {
            if (satelite.IsWasConquered())
            {
                WorldTime.Instance.GetCurrentTime(GetSpawnedCrystals);
            }
        }
        
        /// <summary>
        /// Stores worldTime as the new last mining date and hands the crystals to the factory
        /// before clearing them. It does not write the save itself.
        /// </summary>
        public void OnGrabCrystals(DateTime worldTime)
        {
            SaveManager.SetLastMiningDate(satelite.NAME, worldTime);
            GameManager.Instance.FactoryManager.AddCrystalAmount(NumOfCrystals);
            NumOfCrystals = 0;

            minutesValue = minutesPerCrysttal;
            secondsValue = 0;
            StartUpdateTimer();
            UpdateIndicatorAmount();
        }

        private void GetSpawnedCrystals(DateTime worldTime)
        {
            DateTime timeLast = SaveManager.GetLastMiningDate(satelite.NAME);
            
            // No saved date means a first run, which starts from now with zero crystals.
            if (timeLast == default(DateTime))
            {
                OnGrabCrystals(worldTime);
                return;
            }
            
            TimeSpan activedTimeSpan = worldTime.Subtract(timeLast);
            double activedMinutes = activedTimeSpan.TotalMinutes;
            // Counts whole crystals earned since the last harvest, with negative spans clamped to
            // 0. Example with 5 minutes per crystal and 12 min 30 s elapsed: 2 crystals.
            NumOfCrystals = Mathf.Max((int) (activedMinutes / minutesPerCrysttal), 0);

            if (NumOfCrystals >= MaxValue)
            {
                if (!AudioController.IsSoundPlaying("cf-5"))
                {
                    AudioController.PlaySound("cf-5",
                        AudioController.StreamGroup.FX);
                }
                
                CancelInvoke("UpdateTimer");
                NumOfCrystals = MaxValue;
            }
            else
            {
                // Time left until the next crystal. In the same example, minutes are 5 - 1 - 2 = 2
                // and seconds are 60 - 30 = 30, giving 2:30, which brings the total to 15 minutes,
                // or three crystals.
                minutesValue = minutesPerCrysttal - 1 - (int) (activedMinutes % minutesPerCrysttal);
                secondsValue = 60 - activedTimeSpan.Seconds;
                if(OnTickTimer != null)
                    OnTickTimer(minutesValue, secondsValue, minutesPerCrysttal);
                StartUpdateTimer();
            }
            UpdateIndicatorAmount();
        }
        #endregion

        #region TIMER
        private void StartUpdateTimer()
        {
            CancelInvoke("UpdateTimer");
            InvokeRepeating("UpdateTimer", 1f, 1f);
        }

        /// <summary>
        /// Runs once per second and borrows a minute when seconds fall below zero. When minutes
        /// also fall below zero, a crystal is produced and the countdown restarts.
        /// </summary>
        private void UpdateTimer()
        {
            secondsValue--;
            if (secondsValue < 0)
            {
                minutesValue--;
                if (minutesValue < 0)
                {
                    MiningOneCrystal();
                }
                else
                {
                    secondsValue = 59;
                }
            }
            
            if(OnTickTimer != null)
                OnTickTimer(minutesValue, secondsValue, minutesPerCrysttal);
        }

        private void MiningOneCrystal()
        {
            minutesValue = minutesPerCrysttal;
            secondsValue = 0;
            NumOfCrystals ++;
            CheckMaximumAmout();
        }

        public bool IsMaximumAmount()
        {
            return NumOfCrystals >= MaxValue;
        }

        /// <summary>
        /// At the cap it plays the full sound unless it is already playing, stops the timer and
        /// clamps the count. The indicator is refreshed either way.
        /// </summary>
        private bool CheckMaximumAmout()
        {
            var retVal = IsMaximumAmount();
            if (retVal)
            {
                if (!AudioController.IsSoundPlaying("cf-5"))
                {
                    AudioController.PlaySound("cf-5",
                        AudioController.StreamGroup.FX);
                }
                
                CancelInvoke("UpdateTimer");
                NumOfCrystals = MaxValue;
            }
            
            UpdateIndicatorAmount();
            return retVal;
        }
        #endregion

        /// <summary>
        /// Fraction of the cap, from 0 to 1 while the count stays clamped; for example, 6 of 15
        /// gives 0.4.
        /// </summary>
        public float GetAmountPercet()
        {
            return (float) NumOfCrystals/MaxValue;
        }

        /// <summary>
        /// Text such as "6/15".
        /// </summary>
        public string GetTimeFormat()
        {
            return NumOfCrystals + "/" + MaxValue;
        }

        public void UpdateIndicatorAmount()
        {
            satelite.planetIndicators.SetAmountCrystals(GetAmountPercet());
        }

    
    }
}
