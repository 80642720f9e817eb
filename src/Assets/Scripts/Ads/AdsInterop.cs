/*
 * Static message hub that separates game code from ad provider implementations. Request methods
 * (initialise, show, hide and refresh banner or native ads, show interstitial or rewarded) forward
 * to delegate fields that the provider side subscribes to. Answer methods let that side report
 * each network's availability and the fullscreen ad lifecycle back to listeners such as
 * AdEventsListener and ManagerGoogle. Every method null-checks its delegate and invokes it, so a
 * call with no subscriber does nothing.
 */
using System;

namespace FenveFen {
    public static class AdsInterop {

        public enum AdPosition {
            Top_Centered,
            Top_Right,
            Top_Left,
            Bottom_Centered,
            Bottom_Right,
            Bottom_Left,
        }

        public enum AdSize {
            Standard_banner_320x50,
            Native_banner_minimal_320x80,
        }

        /// <summary>
        /// These are public delegate fields, not events, so any code can replace every subscriber
        /// with = or invoke them directly; subscribers in this code attach with +=.
        /// </summary>
        public static Action<bool, bool, bool> OnInitialiseAds; // ads_enabled, children_tagged, for_families
        public static Action<bool> OnShowBannerAd;
        public static Action OnHideBannerAd;
        public static Action<AdPosition, AdSize> OnRefreshBannerAd;
        public static Action<bool> OnShowNativeAd;
        public static Action OnHideNativeAd;
        public static Action<AdPosition, AdSize> OnRefreshNativeAd;
        public static Action<bool> OnShowInterstitialAd;
        public static Action<bool> OnShowRewarded;
        public static Action OnDisableAds;
        public static Action OnEnableAds;

        /// <summary>
        /// Availability answers: the string names the reporting network and the bool says whether
        /// it currently has an ad.
        /// </summary>
        public static Action<string, bool> OnBannerEvent;       // network, available
        public static Action<string, bool> OnInterstitialEvent;
        public static Action<string, bool> OnRewardedEvent;
        public static Action<string, bool> OnNativeEvent;
        public static Action OnInterstitialShown;
        public static Action OnInterstitialClosed;
        public static Action OnRewardedShown;
        public static Action OnRewardedCompleted;
        public static Action OnRewardedClosed;

        #region requests
        public static void InitialiseAds(bool ads_enabled, bool children_tagged, bool for_families) {
            if(OnInitialiseAds != null) {
                OnInitialiseAds(ads_enabled, children_tagged, for_families);
            }
        }

        /// <summary>
        /// use_home_ads is forwarded unchanged; the subscriber decides which source serves the ad.
        /// </summary>
        public static void ShowBannerAd(bool use_home_ads) {
            if(OnShowBannerAd != null) {
                OnShowBannerAd(use_home_ads);
            }
        }

        public static void HideBannerAd() {
            if(OnHideBannerAd != null) {
                OnHideBannerAd();
            }
        }

        /// <summary>
        /// Forwards only the new layout; ManagerGoogle keeps its own copy of position and size for
        /// layout queries.
        /// </summary>
        public static void RefreshBannerAd(AdPosition ad_pos, AdSize ad_size) {
            if(OnRefreshBannerAd != null) {
                OnRefreshBannerAd(ad_pos, ad_size);
            }
        }

        public static void ShowNativeAd(bool use_home_ads) {
            if(OnShowNativeAd != null) {
                OnShowNativeAd(use_home_ads);
            }
        }

        public static void HideNativeAd() {
            if(OnHideNativeAd != null) {
                OnHideNativeAd();
            }
        }

        public static void RefreshNativeAd(AdPosition ad_pos, AdSize ad_size) {
            if(OnRefreshNativeAd != null) {
                OnRefreshNativeAd(ad_pos, ad_size);
            }
        }

        /// <summary>
        /// No frequency cap is applied here; ManagerGoogle.ShowFullscreenBanner checks the interval
        /// before calling.
        /// </summary>
        public static void ShowInterstitialAd(bool use_home_ads) {
            if(OnShowInterstitialAd != null) {
                OnShowInterstitialAd(use_home_ads);
            }
        }

        public static void ShowRewarded(bool use_home_ads) {
            if(OnShowRewarded != null) {
                OnShowRewarded(use_home_ads);
            }
        }
        #endregion

        #region answers
        /// <summary>
        /// AdEventsListener subscribes here and records the availability for net under the Banner
        /// format.
        /// </summary>
        public static void BannerEvent(string net, bool is_available) {
            if(OnBannerEvent != null) {
                OnBannerEvent(net, is_available);
            }
        }

        public static void InterstitialEvent(string net, bool is_available) {
            if(OnInterstitialEvent != null) {
                OnInterstitialEvent(net, is_available);
            }
        }

        public static void RewardedEvent(string net, bool is_available) {
            if(OnRewardedEvent != null) {
                OnRewardedEvent(net, is_available);
            }
        }

        public static void NativeEvent(string net, bool is_available) {
            if(OnNativeEvent != null) {
                OnNativeEvent(net, is_available);
            }
        }

        /// <summary>
        /// ManagerGoogle listens here to restart its interstitial interval timer.
        /// </summary>
        public static void InterstitialShown() {
            if(OnInterstitialShown != null) {
                OnInterstitialShown();
            }
        }

        /// <summary>
        /// ManagerGoogle also raises this itself when it skips an interstitial, so listeners see a
        /// close even when nothing was shown.
        /// </summary>
        public static void InterstitialClosed() {
            if(OnInterstitialClosed != null) {
                OnInterstitialClosed();
            }
        }

        public static void RewardedShown() {
            if(OnRewardedShown != null) {
                OnRewardedShown();
            }
        }

        public static void RewardedCompleted() {
            if(OnRewardedCompleted != null) {
                OnRewardedCompleted();
            }
        }

        public static void RewardedClosed() {
            if(OnRewardedClosed != null) {
                OnRewardedClosed();
            }
        }
        #endregion
    }
}
