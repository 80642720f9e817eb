/*
 * Persistent singleton that records, for each ad format and each network name, whether an ad is
 * currently available. It subscribes to the four availability callbacks on AdsInterop and stores
 * each report in a nested dictionary. It then rebroadcasts the report through the static OnAdEvent
 * with the format attached. Readers get a snapshot through GetAdReady.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FenveFen {
    public class AdEventsListener : MonoBehaviour {

        public enum EventSource {
            Banner,
            Interstitial,
            Rewarded,
            Native,
        }

        public static AdEventsListener Instance;

        public static event Action<string, EventSource, bool> OnAdEvent;

        /// <summary>
        /// Outer keys are filled in advance for every EventSource value, so a lookup by format
        /// always finds a key. Inner dictionaries start empty and gain a key the first time a
        /// network reports.
        /// </summary>
        private Dictionary<EventSource, Dictionary<string, bool>> ad_ready = new Dictionary<EventSource, Dictionary<string, bool>>() {
            { EventSource.Banner, new Dictionary<string, bool>() },
            { EventSource.Interstitial, new Dictionary<string, bool>() },
            { EventSource.Rewarded, new Dictionary<string, bool>() },
            { EventSource.Native, new Dictionary<string, bool>() },
        };

        private void Awake() {
            if(Instance == null) {
                Instance = this;
                DontDestroyOnLoad(gameObject);
                SubscribeListeners();
            } else {
                AdsManager.LogMessage("Not allowed multiple instances of AdEventsListener");
                // Only this component is destroyed, not its GameObject, so other components on a
                // duplicate object remain.
                Destroy(this);
            }
        }

        private void OnDestroy() {
            // A duplicate never subscribed, so it must not unhook the live instance's handlers or
            // clear Instance.
            if(Instance == this) {
                UnsubscribeListeners();
                Instance = null;
            }
        }

        private void SubscribeListeners() {
            AdsInterop.OnBannerEvent += OnBannerEvent;
            AdsInterop.OnInterstitialEvent += OnInterstitialEvent;
            AdsInterop.OnRewardedEvent += OnRewardedEvent;
            AdsInterop.OnNativeEvent += OnNativeEvent;
        }

        private void UnsubscribeListeners() {
            AdsInterop.OnBannerEvent -= OnBannerEvent;
            AdsInterop.OnInterstitialEvent -= OnInterstitialEvent;
            AdsInterop.OnRewardedEvent -= OnRewardedEvent;
            AdsInterop.OnNativeEvent -= OnNativeEvent;
        }

        public Dictionary<string, bool> GetAdReady(EventSource src) {
            // Returns a copy, so callers can keep or iterate it while later reports change the
            // stored state.
            return new Dictionary<string, bool>(ad_ready[src]);
        }

        private void OnBannerEvent(string net, bool available) {
            SetAdReady(net, EventSource.Banner, available);
        }

        private void OnInterstitialEvent(string net, bool available) {
            SetAdReady(net, EventSource.Interstitial, available);
        }

        private void OnRewardedEvent(string net, bool available) {
            SetAdReady(net, EventSource.Rewarded, available);
        }

        private void OnNativeEvent(string net, bool available) {
            SetAdReady(net, EventSource.Native, available);
        }

        private void SetAdReady(string net, EventSource src, bool available) {
            // Indexer assignment adds or overwrites, so a network reporting true and then false
            // ends up stored as false.
            ad_ready[src][net] = available;
            if(OnAdEvent != null) {
                OnAdEvent(net, src, available);
            }
        }
    }
}
