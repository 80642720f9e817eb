using System;
using System.Collections.Generic;

namespace FenveFen {
    // One ad network as AdsManager drives it: it is initialised with its ids, shows or hides its banner and native ad,
    // shows an interstitial or a rewarded video if it has one loaded, and reports what happens through its events.
    public interface IAdProvider {

        event Action OnInterstitialShown;
        event Action OnInterstitialClosed;
        event Action OnRewardedShown;
        event Action OnRewardedCompleted;
        event Action OnRewardedClosed;
        event Action OnBannerReadyChanged;
        event Action OnNativeReadyChanged;
        event Action<string> OnEventOccured;                // an event worth logging to analytics
        event Action<AdNetwork, bool> OnBannerEvent;        // this network, ad available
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

        // true when the ad is being shown; false when there is none to show
        bool ShowInterstitialAd();
        bool ShowRewardedAd();

        void DisableAds();
        void EnableAds();
    }
}
