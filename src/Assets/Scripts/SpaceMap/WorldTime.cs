/*
 * Keeps a correction between the device clock and a time server. At start it downloads a time
 * string and stores the gap between device UTC and server time. GetCurrentTime passes callers the
 * corrected time, waiting for the download if needed. A failed request or unparsable reply leaves
 * the offset at zero. On quit it schedules a notification for a pending chest.
 */
using System;
using System.Collections;
using UnityEngine;

namespace SpaceMap
{
    public class WorldTime : MonoBehaviour
    {
        private const string TimeServer = "https://script.google.com/macros/s/SCRIPT_ID/exec";


        public static WorldTime Instance;

        public DateTime ChestPushOpenTime { get; set; }

        private TimeSpan timeOffset;
        private	bool    timeIsUpdated;

        void Awake()
        {
            Instance = this;    
        }
        void Start()
        {
            StartCoroutine(DownloadWorldTime());
            // MinValue means no chest is pending, so ShowPushChest schedules nothing.
            ChestPushOpenTime = DateTime.MinValue;
        }


        public void GetCurrentTime(Action<DateTime> calculateMethod)
        {
            if (timeIsUpdated)
            {
                calculateMethod(SubtractOffset());
            }
            else if(calculateMethod!=null)
            {
                // Before the download ends, the callback is deferred to a coroutine rather than
                // dropped.
                StartCoroutine(WaitForDownloadWorldTime(calculateMethod));
            }
        }


        private DateTime SubtractOffset()
        {
           // A device clock five minutes ahead gives an offset of five minutes, which is
           // subtracted here.
           return DateTime.Now.Subtract(timeOffset);
        }

        IEnumerator WaitForDownloadWorldTime(Action<DateTime> calculateMethod)
        {
            yield return new WaitUntil(() => timeIsUpdated);
            calculateMethod(SubtractOffset());
        }

        IEnumerator DownloadWorldTime()
        {
            WWW www = new WWW(TimeServer);

            yield return www;

            if (www.error == null)
            {
                try
                {                   
                    DateTime worldTime = DateTime.Parse(www.text).ToUniversalTime();

                    timeOffset = DateTime.UtcNow.Subtract(worldTime);
                    timeIsUpdated = true;               
                    yield break;
                }
                catch { }
            }
            // Reached on a request error or a parse failure. timeIsUpdated is still set, so
            // waiting callers run.
            timeOffset = TimeSpan.Zero;
            timeIsUpdated = true;
        }


        public void ShowPushChest()
        {
            DateTime dateTimeNowOffset = SubtractOffset();

            // Only a future open time schedules a notification, delayed by the remaining whole
            // seconds: 90 minutes left gives 5400.
            if (ChestPushOpenTime > dateTimeNowOffset)
            {
                TimeSpan timeDiff = ChestPushOpenTime.Subtract(dateTimeNowOffset);

                ObtavelPushService.Instance.PSShowNotif((long)timeDiff.TotalSeconds,
                    "Space dogs", 
                    LocalizationManager.GetString("push_openchest"),
                    false,
                    true,
                    string.Empty,
                   "icon_app");
            }
        }

        void OnApplicationQuit()
        {
            ShowPushChest();
        }
    }
}
