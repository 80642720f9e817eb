// Stand-in for the ad networks' SDK wrappers (the common part of NeatPlugProvider, GoogleAdsProvider, HomeAdsProvider),
// written from the game's calls in src/ (AdsManager, MediationTest through IAdProvider), not from any ad SDK.
// No ad is ever loaded: each request for an ad fails at once (no network here), as a real network's failed load does:
// the kind's availability event says false and the failure is logged. So every show request answers false, and
// AdsManager answers the game "closed, no reward". Only a test's own call (LoadAdForTest) makes an ad of a kind
// loaded; a show request then plays it out with a real network's events: shown, (rewarded: completed,) closed, and the
// next ad is requested, which fails again.
using System;
using System.Collections.Generic;

namespace FenveFen {
    public abstract class AdProviderStandIn : IAdProvider {

        public enum AdKind { Banner, Interstitial, Rewarded, Native }

        public event Action OnInterstitialShown;
        public event Action OnInterstitialClosed;
        public event Action OnRewardedShown;
        public event Action OnRewardedCompleted;
        public event Action OnRewardedClosed;
        public event Action OnBannerReadyChanged;
        public event Action OnNativeReadyChanged;
        public event Action<string> OnEventOccured;
        public event Action<AdNetwork, bool> OnBannerEvent;
        public event Action<AdNetwork, bool> OnInterstitialEvent;
        public event Action<AdNetwork, bool> OnRewardedEvent;
        public event Action<AdNetwork, bool> OnNativeEvent;

        // the last initialised wrapper of each network, for the test-only static LoadAdForTest
        private static readonly Dictionary<AdNetwork, AdProviderStandIn> initialised = new Dictionary<AdNetwork, AdProviderStandIn>();

        private bool is_initialised;
        private bool ads_enabled;
        private Dictionary<ProviderParams, string> settings = new Dictionary<ProviderParams, string>();
        private readonly HashSet<AdKind> loaded = new HashSet<AdKind>();
        private bool banner_shown;
        private bool native_shown;
        private AdsInterop.AdPosition banner_pos = AdsInterop.AdPosition.Bottom_Centered;
        private AdsInterop.AdSize banner_size = AdsInterop.AdSize.Standard_banner_320x50;
        private AdsInterop.AdPosition native_pos = AdsInterop.AdPosition.Bottom_Centered;
        private AdsInterop.AdSize native_size = AdsInterop.AdSize.Native_banner_minimal_320x80;

        public abstract AdNetwork GetNetworkType();

        // the kinds of ad this network serves, each with the parameter that holds its unit id
        protected abstract Dictionary<AdKind, ProviderParams> ServedKinds();

        public ProviderParams[] GetNecessaryParams() {
            return new List<ProviderParams>(ServedKinds().Values).ToArray();
        }

        public void Init(bool ads_enabled, bool children_tagged, bool for_families, Dictionary<ProviderParams, string> settings) {
            this.ads_enabled = ads_enabled;
            this.settings = settings ?? new Dictionary<ProviderParams, string>();
            is_initialised = true;
            initialised[GetNetworkType()] = this;
            Log("initialised: ads_enabled " + ads_enabled + ", children_tagged " + children_tagged + ", for_families " + for_families);
            if(ads_enabled) {
                RequestAll();
            }
        }

        // the unit id of a kind of ad, empty when there is none
        protected virtual string GetAdId(AdKind kind) {
            string id;
            ProviderParams param;
            if(ServedKinds().TryGetValue(kind, out param) && settings.TryGetValue(param, out id) && id != null) {
                return id;
            }
            return string.Empty;
        }

        protected bool IsInitialised() {
            return is_initialised;
        }

        private void RequestAll() {
            foreach(AdKind kind in ServedKinds().Keys) {
                RequestAd(kind);
            }
        }

        // asks the network for an ad of this kind; here no ad ever comes: the load fails at once
        protected void RequestAd(AdKind kind) {
            if(!ads_enabled || loaded.Contains(kind)) {
                return;
            }
            string id = GetAdId(kind);
            if(string.IsNullOrEmpty(id)) {
                Log(kind + ": no unit id, nothing requested");
                return;
            }
            Log(kind + " request failed (" + id + "): no network, no ad loaded");
            RaiseEvent(OnEventOccured, GetNetworkType() + "_" + kind + "_load_failed");
            ReportReady(kind, false);
        }

        private bool IsReady(AdKind kind) {
            return ads_enabled && loaded.Contains(kind);
        }

        private void ReportReady(AdKind kind, bool was_ready) {
            bool is_ready = IsReady(kind);
            switch(kind) {
                case AdKind.Banner:
                    if(!is_ready) {
                        banner_shown = false;
                    }
                    RaiseEvent(OnBannerEvent, is_ready);
                    if(was_ready != is_ready) {
                        RaiseEvent(OnBannerReadyChanged);
                    }
                    break;
                case AdKind.Native:
                    if(!is_ready) {
                        native_shown = false;
                    }
                    RaiseEvent(OnNativeEvent, is_ready);
                    if(was_ready != is_ready) {
                        RaiseEvent(OnNativeReadyChanged);
                    }
                    break;
                case AdKind.Interstitial:
                    RaiseEvent(OnInterstitialEvent, is_ready);
                    break;
                case AdKind.Rewarded:
                    RaiseEvent(OnRewardedEvent, is_ready);
                    break;
            }
        }

        /// <summary>Stand-in only, for tests alone: the network delivers an ad of this kind, as a real network's
        /// successful load; false if this network serves no such kind or its ads are disabled.</summary>
        public bool LoadAdForTest(AdKind kind) {
            if(!ServedKinds().ContainsKey(kind)) {
                Log(kind + ": not served by this network");
                return false;
            }
            bool was_ready = IsReady(kind);
            loaded.Add(kind);
            Log(kind + " loaded (test)");
            RaiseEvent(OnEventOccured, GetNetworkType() + "_" + kind + "_loaded");
            ReportReady(kind, was_ready);
            return IsReady(kind);
        }

        /// <summary>Stand-in only, for tests alone: LoadAdForTest on the last initialised wrapper of that network
        /// (the one AdsManager drives); false if none was initialised.</summary>
        public static bool LoadAdForTest(AdNetwork network, AdKind kind) {
            AdProviderStandIn provider;
            return initialised.TryGetValue(network, out provider) && provider.LoadAdForTest(kind);
        }

        public void ShowBannerAd(bool show) {
            bool shown = show && IsReady(AdKind.Banner);
            if(shown != banner_shown) {
                banner_shown = shown;
                Log("banner " + (shown ? "shown at " + banner_pos + ", " + banner_size : "hidden"));
            }
        }

        public void ShowNativeAd(bool show) {
            bool shown = show && IsReady(AdKind.Native);
            if(shown != native_shown) {
                native_shown = shown;
                Log("native ad " + (shown ? "shown at " + native_pos + ", " + native_size : "hidden"));
            }
        }

        public bool IsBannerAdAvailable() {
            return IsReady(AdKind.Banner);
        }

        public bool IsNativeAdAvailable() {
            return IsReady(AdKind.Native);
        }

        public void RefreshBannerAd(AdsInterop.AdPosition ad_pos, AdsInterop.AdSize ad_size) {
            banner_pos = ad_pos;
            banner_size = ad_size;
            Log("banner placed at " + ad_pos + ", " + ad_size);
        }

        public void RefreshNativeAd(AdsInterop.AdPosition ad_pos, AdsInterop.AdSize ad_size) {
            native_pos = ad_pos;
            native_size = ad_size;
            Log("native ad placed at " + ad_pos + ", " + ad_size);
        }

        public bool ShowInterstitialAd() {
            if(!IsReady(AdKind.Interstitial)) {
                return false;
            }
            loaded.Remove(AdKind.Interstitial);
            ReportReady(AdKind.Interstitial, true);
            Log("interstitial shown");
            RaiseEvent(OnInterstitialShown);
            RaiseEvent(OnEventOccured, GetNetworkType() + "_Interstitial_shown");
            Log("interstitial closed");
            RaiseEvent(OnInterstitialClosed);
            RequestAd(AdKind.Interstitial);
            return true;
        }

        public bool ShowRewardedAd() {
            if(!IsReady(AdKind.Rewarded)) {
                return false;
            }
            loaded.Remove(AdKind.Rewarded);
            ReportReady(AdKind.Rewarded, true);
            Log("rewarded video shown");
            RaiseEvent(OnRewardedShown);
            RaiseEvent(OnEventOccured, GetNetworkType() + "_Rewarded_shown");
            Log("rewarded video completed");
            RaiseEvent(OnRewardedCompleted);
            RaiseEvent(OnEventOccured, GetNetworkType() + "_Rewarded_completed");
            Log("rewarded video closed");
            RaiseEvent(OnRewardedClosed);
            RequestAd(AdKind.Rewarded);
            return true;
        }

        public void DisableAds() {
            SetAdsEnabled(false);
        }

        public void EnableAds() {
            SetAdsEnabled(true);
        }

        private void SetAdsEnabled(bool enabled) {
            if(enabled == ads_enabled) {
                return;
            }
            Dictionary<AdKind, bool> was_ready = new Dictionary<AdKind, bool>();
            foreach(AdKind kind in ServedKinds().Keys) {
                was_ready[kind] = IsReady(kind);
            }
            ads_enabled = enabled;
            Log("ads " + (enabled ? "enabled" : "disabled"));
            foreach(AdKind kind in ServedKinds().Keys) {
                if(loaded.Contains(kind)) {
                    ReportReady(kind, was_ready[kind]);
                } else if(enabled && is_initialised) {
                    RequestAd(kind);
                }
            }
        }

        protected void Log(string message) {
            AdsManager.LogMessage(GetNetworkType() + ": " + message);
        }

        private void RaiseEvent(Action action) {
            if(action != null) {
                action();
            }
        }

        private void RaiseEvent(Action<string> action, string message) {
            if(action != null) {
                action(message);
            }
        }

        private void RaiseEvent(Action<AdNetwork, bool> action, bool available) {
            if(action != null) {
                action(GetNetworkType(), available);
            }
        }
    }
}
