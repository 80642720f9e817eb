/*
 * Contract for one ad network backend. It is initialised with the ad flags and a settings map
 * keyed by ProviderParams, and it reports the keys it needs and its network type. It shows or
 * refreshes banner and native ads and attempts interstitial and rewarded ads, each returning a
 * bool. It raises events for the fullscreen lifecycle and for availability by AdNetwork.
 */
using System;
using System.Collections.Generic;

namespace FenveFen {
    public interface IAdProvider {

        event Action OnInterstitialShown;
        event Action OnInterstitialClosed;
        event Action OnRewardedShown;
        event Action OnRewardedCompleted;
        event Action OnRewardedClosed;
        event Action OnBannerReadyChanged;
        event Action OnNativeReadyChanged;
        event Action<string> OnEventOccured;
        event Action<AdNetwork, bool> OnBannerEvent;
        event Action<AdNetwork, bool> OnInterstitialEvent;
        event Action<AdNetwork, bool> OnRewardedEvent;
        event Action<AdNetwork, bool> OnNativeEvent;

        void Init(bool ads_enabled, bool children_tagged, bool for_families, Dictionary<ProviderParams, string> settings);
        ProviderParams[] GetNecessaryParams();
        AdNetwork GetNetworkType();

        void ShowBannerAd(bool show);
        void ShowNativeAd(bool show);
        bool IsBannerAdAvailable();
        bool IsNativeAdAvailable();
        void RefreshBannerAd(AdsInterop.AdPosition ad_pos, AdsInterop.AdSize ad_size);
        void RefreshNativeAd(AdsInterop.AdPosition ad_pos, AdsInterop.AdSize ad_size);

        bool ShowInterstitialAd();
        bool ShowRewardedAd();

        void DisableAds();
        void EnableAds();
    }
}
