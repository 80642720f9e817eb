/*
 * Routes ad requests raised through AdsInterop events to an ordered list of ad providers built
 * from AdsSettings, and relays provider callbacks back through AdsInterop. Banner and native
 * requests only set visibility flags. UpdateBannerAds and UpdateNativeAds then tell every provider
 * to show or hide, so at most one of them displays, and the home-ads provider is preferred when
 * requested. Interstitial and rewarded requests try providers in order until one reports that it
 * showed. Per-type counters decide when a request is switched to home ads, so Initialize must run
 * before requests arrive, and InitAds must run after SetProviders for providers to be wired and
 * initialised.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FenveFen {

    /// <summary>
    /// Unity component used as a scene-surviving singleton, with all requests coming in as
    /// AdsInterop event handlers subscribed while it is enabled.
    /// </summary>
    public class AdsManager : MonoBehaviour {

        /// <summary>
        /// Set by the first Awake; any later copy destroys its own GameObject.
        /// </summary>
        public static AdsManager Instance;
        public const float REQUEST_INTERVAL = 10.0f;
        /// <summary>
        /// Priority order: when several providers have an ad ready, the earlier entry wins.
        /// SetProviders replaces the list as a whole.
        /// </summary>
        private List<IAdProvider> ad_providers = new List<IAdProvider>();
        /// <summary>
        /// Position of the home-ads provider inside ad_providers, or -1 when the list has none.
        /// SetProviders keeps it in step with the list.
        /// </summary>
        private int home_ads_index = -1;
        /// <summary>
        /// Receives every message passed to LogMessage, whatever debug_mode is set to.
        /// </summary>
        public static Action<string> OnMessageLogged = null;

        /// <summary>
        /// Counts requests or shows of one ad type against the interval setting named by param;
        /// CanUseHome reads it.
        /// </summary>
        private class HomeAdCounter {

            public int counter;
            public HomeAdsSettings.IntervalParams param;

            public HomeAdCounter(int _counter, HomeAdsSettings.IntervalParams _param) {
                counter = _counter;
                param = _param;
            }

            public string ToString() {
                return param + " " + counter;
            }
            public void Increment() {
                counter++;
            }

            public void Set(int val) {
                counter = val;
            }
        }

        public static bool debug_mode = false;
        /// <summary>
        /// The requested banner state is remembered so that readiness changes and refreshes can
        /// reapply it later.
        /// </summary>
        private bool banner_visible = false;
        private bool native_visible = false;
        /// <summary>
        /// Whether the current banner request should prefer the home-ads provider; it is read again
        /// by every UpdateBannerAds call.
        /// </summary>
        private bool banner_use_home_ads = false;
        private bool native_use_home_ads = false;

        private enum AdType {
            Banner,
            Interstitial,
            Rewarded,
            Native,
        }
        /// <summary>
        /// One counter per AdType. Every enum value has an entry, so the indexers in CanUseHome and
        /// IncrementCounter always find one.
        /// </summary>
        private Dictionary<AdType, HomeAdCounter> ad_counters = new Dictionary<AdType, HomeAdCounter>() {
            { AdType.Interstitial, new HomeAdCounter(0, HomeAdsSettings.IntervalParams.HOME_INTERSTITIAL_INTERVAL) },
            { AdType.Banner, new HomeAdCounter(0, HomeAdsSettings.IntervalParams.HOME_BANNER_INTERVAL) },
            { AdType.Native, new HomeAdCounter(0, HomeAdsSettings.IntervalParams.HOME_NATIVE_INTERVAL) },
            { AdType.Rewarded, new HomeAdCounter(0, HomeAdsSettings.IntervalParams.HOME_REWARDED_INTERVAL) },
        };

        /// <summary>
        /// The first instance becomes the persistent singleton and makes sure a DelayedCallHandler
        /// exists, adding one to this GameObject if the scene has none.
        /// </summary>
        private void Awake() {
            if (Instance == null) {
                Instance = this;
                DontDestroyOnLoad(gameObject);
                DelayedCallHandler dch = FindObjectOfType<DelayedCallHandler>();
                if (dch == null) {
                    gameObject.AddComponent<DelayedCallHandler>();
                }
            } else {
                LogMessage("Not allowed multiple instances of AdsManager");
                Destroy(this.gameObject);
            }
        }

        /// <summary>
        /// Runs on every enable, so settings and counters are reloaded and providers rebuilt each
        /// time. OnDisable removes the listeners so they are not added twice.
        /// </summary>
        private void OnEnable() {
            Initialize();
            SubscribeListeners();
        }

        private void OnDisable() {
            UnsubscribeListeners();
        }

        /// <summary>
        /// Returns null for networks that have no provider class here; SetProviders skips those.
        /// </summary>
        private IAdProvider GetProvider(AdNetwork net) {
            IAdProvider ret = null;
            switch(net) {
                case AdNetwork.NeatPlug:
                    ret = new NeatPlugProvider();
                    break;
                case AdNetwork.GoogleAds:
                    ret = new GoogleAdsProvider();
                    break;
                case AdNetwork.HomeAds:
                    ret = new HomeAdsProvider();
                    break;
                default:
                   break;
            }
            return ret;
        }

        private void Initialize() {
            debug_mode = ProjectSettingsManager.settings.ads_manager_debug;
            AdsSettings.Init();

            SetProviders(AdsSettings.GetProvidersList());
            // Counters start at 1 - interval so the first home ad comes on the interval-th
            // request. With interval 7 the counter starts at -6, and the C# remainder of -6
            // through -1 by 7 is nonzero, so CanUseHome is first true at 0, after six increments.
            // With interval 0 the counter starts at 1.
            foreach (var counter in ad_counters) {
                var val = counter.Value;
                val.counter = -HomeAdsSettings.GetAdInterval(val.param) + 1;
            }
        }

        private void SubscribeListeners() {
            AdsInterop.OnShowBannerAd += ShowBanner;
            AdsInterop.OnHideBannerAd += HideBanner;
            AdsInterop.OnShowNativeAd += ShowNativeAd;
            AdsInterop.OnHideNativeAd += HideNativeAd;
            AdsInterop.OnInitialiseAds += InitAds;
            AdsInterop.OnShowInterstitialAd += ShowInterstitial;
            AdsInterop.OnShowRewarded += ShowRewarded;
            AdsInterop.OnRefreshBannerAd += RefreshBannerAd;
            AdsInterop.OnRefreshNativeAd += RefreshNativeAd;
            AdsInterop.OnDisableAds += DisableAds;
            AdsInterop.OnEnableAds += EnableAds;
            HomeAdsSettings.OnHomeAdsIDsUpdated += OnHomeAdsIDsUpdated;
        }

        private void UnsubscribeListeners() {
            AdsInterop.OnShowBannerAd -= ShowBanner;
            AdsInterop.OnHideBannerAd -= HideBanner;
            AdsInterop.OnShowNativeAd -= ShowNativeAd;
            AdsInterop.OnHideNativeAd -= HideNativeAd;
            AdsInterop.OnInitialiseAds -= InitAds;
            AdsInterop.OnShowInterstitialAd -= ShowInterstitial;
            AdsInterop.OnShowRewarded -= ShowRewarded;
            AdsInterop.OnRefreshBannerAd -= RefreshBannerAd;
            AdsInterop.OnRefreshNativeAd -= RefreshNativeAd;
            AdsInterop.OnDisableAds -= DisableAds;
            AdsInterop.OnEnableAds -= EnableAds;
            HomeAdsSettings.OnHomeAdsIDsUpdated -= OnHomeAdsIDsUpdated;
        }

        /// <summary>
        /// A true argument forces home ads; otherwise the counter decides. The counter is
        /// incremented after the check, so each decision is based on the count of earlier requests.
        /// </summary>
        private void ShowBanner(bool use_home_ads) {
            use_home_ads = use_home_ads || CanUseHome(AdType.Banner);
            LogMessage("ShowBanner: use_home_ads " + use_home_ads);
            banner_visible = true;
            banner_use_home_ads = use_home_ads;
            UpdateBannerAds();
            IncrementCounter(AdType.Banner);
        }

        private void HideBanner() {
            banner_visible = false;
            UpdateBannerAds();
        }

        /// <summary>
        /// Chooses the home provider when home ads are wanted and it has a banner ready; otherwise
        /// it chooses the first provider in list order with a banner ready. It then calls
        /// ShowBannerAd on every provider, passing true only at the chosen index. Example: with
        /// order [NeatPlug, GoogleAds, HomeAds], home index 2 and a home banner ready, the calls
        /// are false, false, true. While hidden, every provider gets false.
        /// </summary>
        private void UpdateBannerAds() {
            int usable_provider_index = -1;
            if(banner_visible && banner_use_home_ads) {
                var hap = GetHomeAdsProvider();
                if(hap != null && hap.IsBannerAdAvailable()) {
                    usable_provider_index = home_ads_index;
                }
            }
            for(int i = 0; i < ad_providers.Count; i++) {
                if(banner_visible && usable_provider_index < 0 && ad_providers[i].IsBannerAdAvailable()) {
                    usable_provider_index = i;
                }
                ad_providers[i].ShowBannerAd(banner_visible && i == usable_provider_index);
            }
        }

        /// <summary>
        /// Every provider receives the new placement first, then visibility is reapplied because
        /// availability may have changed.
        /// </summary>
        private void RefreshBannerAd(AdsInterop.AdPosition ad_pos, AdsInterop.AdSize ad_size) {
            for(int i = 0; i < ad_providers.Count; i++) {
                ad_providers[i].RefreshBannerAd(ad_pos, ad_size);
            }
            UpdateBannerAds();
        }

        /// <summary>
        /// Same counter rule as ShowBanner, using the native interval and counter.
        /// </summary>
        private void ShowNativeAd(bool use_home_ads) {
            use_home_ads = use_home_ads || CanUseHome(AdType.Native);
            LogMessage("ShowNativeAd: use_home_ads " + use_home_ads);
            native_visible = true;
            native_use_home_ads = use_home_ads;
            UpdateNativeAds();
            IncrementCounter(AdType.Native);
        }

        private void HideNativeAd() {
            native_visible = false;
            UpdateNativeAds();
        }

        /// <summary>
        /// Same selection as UpdateBannerAds, using native availability and ShowNativeAd.
        /// </summary>
        private void UpdateNativeAds() {
            bool is_banner_usable = false;
            int usable_provider_index = -1;
            if(native_visible && native_use_home_ads) {
                var hap = GetHomeAdsProvider();
                if(hap != null && hap.IsNativeAdAvailable()) {
                    usable_provider_index = home_ads_index;
                }
            }
            for(int i = 0; i < ad_providers.Count; i++) {
                if(native_visible && usable_provider_index < 0 && ad_providers[i].IsNativeAdAvailable()) {
                    usable_provider_index = i;
                }
                ad_providers[i].ShowNativeAd(!is_banner_usable && native_visible && i == usable_provider_index);
            }
        }

        private void RefreshNativeAd(AdsInterop.AdPosition ad_pos, AdsInterop.AdSize ad_size) {
            for(int i = 0; i < ad_providers.Count; i++) {
                ad_providers[i].RefreshNativeAd(ad_pos, ad_size);
            }
            UpdateNativeAds();
        }

        /// <summary>
        /// Tries the home provider first when home ads apply, then each provider in order, stopping
        /// at the first ShowInterstitialAd that returns true. The home provider is also in the
        /// list, so it may be asked a second time. When none shows, OnInterClosed fires at once so
        /// AdsInterop listeners still receive a closed event. The interstitial counter moves only
        /// in InterstitialShown, when a provider reports a shown ad.
        /// </summary>
        private void ShowInterstitial(bool use_home_ads = false) {
            use_home_ads = use_home_ads || CanUseHome(AdType.Interstitial);
            LogMessage("ShowInterstitial: use_home_ads " + use_home_ads);
            if(use_home_ads) {
                var hap = GetHomeAdsProvider();
                if(hap != null && hap.ShowInterstitialAd()) {
                    return;
                }
            }
            for(int i = 0; i < ad_providers.Count; i++) {
                if(ad_providers[i].ShowInterstitialAd()) {
                    return;
                }
            }
            OnInterClosed();
        }

        /// <summary>
        /// Same fallback chain as ShowInterstitial, for rewarded ads, ending in OnRewardedClosed
        /// when nothing shows.
        /// </summary>
        private void ShowRewarded(bool use_home_ads = false) {
            use_home_ads = use_home_ads || CanUseHome(AdType.Rewarded);
            LogMessage("ShowRewarded: use_home_ads " + use_home_ads);
            if(use_home_ads) {
                var hap = GetHomeAdsProvider();
                if(hap != null && hap.ShowRewardedAd()) {
                    return;
                }
            }
            for(int i = 0; i < ad_providers.Count; i++) {
                if(ad_providers[i].ShowRewardedAd()) {
                    return;
                }
            }
            OnRewardedClosed();
        }

        /// <summary>
        /// True when the interval is above 1 and the counter is a multiple of it, so an interval of
        /// 0 or 1 never switches to home ads on its own. The interval is read fresh on each call,
        /// so remote changes take effect without resetting the counter.
        /// </summary>
        private bool CanUseHome(AdType ad_type) {
            var counter = ad_counters[ad_type];
            var interval = HomeAdsSettings.GetAdInterval(counter.param);
            return (interval > 1 && counter.counter % interval == 0);
        }

        private void IncrementCounter(AdType ad_type) {
            ad_counters[ad_type].Increment();
        }

        /// <summary>
        /// Wires and initialises every provider in the current list. Each call subscribes the
        /// handlers again.
        /// </summary>
        public void InitAds(bool ads_enabled, bool children_tagged, bool for_families) {
            bool is_home_ads_prov_available = false;
            LogMessage("Initialising providers count " + ad_providers.Count);
            for(int i = 0; i < ad_providers.Count; i++) {
                InitialiseProvider(ad_providers[i], ads_enabled, children_tagged, for_families);
                if(!is_home_ads_prov_available) {
                    is_home_ads_prov_available = ad_providers[i].GetNetworkType() == AdNetwork.HomeAds;
                }
            }
        }

        /// <summary>
        /// Handlers are attached before Init, so events raised during initialisation already reach
        /// this manager. Init receives only the settings that the provider lists as necessary.
        /// </summary>
        private void InitialiseProvider(IAdProvider provider, bool ads_enabled, bool children_tagged, bool for_families) {
            provider.OnInterstitialClosed += OnInterClosed;
            provider.OnBannerReadyChanged += BannerReadyChanged;
            provider.OnNativeReadyChanged += NativeReadyChanged;
            provider.OnRewardedClosed += OnRewardedClosed;
            provider.OnRewardedCompleted += OnRewardedCompleted;
            provider.OnEventOccured += LogEvent;
            provider.OnInterstitialShown += InterstitialShown;
            provider.OnRewardedShown += RewardedShown;
            provider.OnBannerEvent += SendBannerAvailable;
            provider.OnInterstitialEvent += SendInterstitialAvailable;
            provider.OnNativeEvent += SendNativeAvailable;
            provider.OnRewardedEvent += SendRewardedAvailable;
            provider.Init(ads_enabled, children_tagged, for_families, AdsSettings.GetSettings(provider.GetNecessaryParams()));
        }

        /// <summary>
        /// Builds a fresh list from the network order, dropping repeats after the first occurrence
        /// and networks that GetProvider cannot build. Example: [GoogleAds, HomeAds, GoogleAds]
        /// gives two providers with home index 1. The home provider receives the current IDs from
        /// HomeAdsSettings at once. The list and index are swapped in only at the end, and the new
        /// providers are not initialised here.
        /// </summary>
        public void SetProviders(AdNetwork[] providers) {
            int _home_ads_index = -1;
            List<IAdProvider> new_providers = new List<IAdProvider>();
            for(int i = 0; i < providers.Length; i++) {
                AdNetwork net = providers[i];
                int index = new_providers.FindIndex(X => X.GetNetworkType() == net);
                if(index < 0) {
                    IAdProvider prov = GetProvider(net);
                    if(prov != null) {
                        new_providers.Add(prov);
                        if(net == AdNetwork.HomeAds) {
                            int last_index = new_providers.Count - 1;
                            // A HomeAds entry counts as the home provider only if it implements
                            // IHomeAdsProvider.
                            IHomeAdsProvider hap = new_providers[last_index] as IHomeAdsProvider;
                            if(hap != null) {
                                _home_ads_index = last_index;
                                SetHomeAdsProvider(hap);
                            }
                        }
                    }
                }
            }
            home_ads_index = _home_ads_index;
            ad_providers = new_providers;
        }

        /// <summary>
        /// Returns null when there is no home provider or the stored index lies outside the current
        /// list.
        /// </summary>
        private IHomeAdsProvider GetHomeAdsProvider() {
            IHomeAdsProvider hap = null;
            if(home_ads_index >= 0 && home_ads_index < ad_providers.Count) {
                hap = ad_providers[home_ads_index] as IHomeAdsProvider;
            }
            return hap;
        }

        /// <summary>
        /// Pushes the filtered IDs for each home-ad parameter into the provider, in the order of
        /// home_ads_params.
        /// </summary>
        private void SetHomeAdsProvider(IHomeAdsProvider home_ads_provider) {
            if(home_ads_provider != null) {
                for(int i = 0; i < HomeAdsSettings.home_ads_params.Length; i++) {
                    UpdateHomeAdsIDs(home_ads_provider, HomeAdsSettings.home_ads_params[i], HomeAdsSettings.GetIDs(HomeAdsSettings.home_ads_params[i]));
                }
            }
        }

        private void UpdateHomeAdsIDs(IHomeAdsProvider home_ads_provider, ProviderParams param, string[] ids) {
            if(home_ads_provider != null) {
                home_ads_provider.SetHomeAdsIDs(param, ids);
            }
        }

        /// <summary>
        /// Forwards ID changes announced by HomeAdsSettings to the current home provider, if there
        /// is one.
        /// </summary>
        private void OnHomeAdsIDsUpdated(ProviderParams param, string[] ids) {
            var hap = GetHomeAdsProvider();
            if(hap != null) {
                UpdateHomeAdsIDs(hap, param, ids);
            }
        }

        private bool HasProvider(AdNetwork net) {
            return ad_providers.FindIndex(X => X.GetNetworkType() == net) >= 0;
        }

        private void DisableAds() {
            for(int i = 0; i < ad_providers.Count; i++) {
                ad_providers[i].DisableAds();
            }
        }

        private void EnableAds() {
            for(int i = 0; i < ad_providers.Count; i++) {
                ad_providers[i].EnableAds();
            }
        }

        /// <summary>
        /// Errors always reach the Unity log; other messages appear only in debug_mode. Subscribers
        /// get every message, with errors prefixed by a tilde.
        /// </summary>
        public static void LogMessage(string message, bool error = false) {
            if(error) {
                Debug.LogError("@ AdsError @ " + message);
            } else if(debug_mode) {
                Debug.Log("@ Ads @ " + message);
            }
            if(OnMessageLogged != null) {
                OnMessageLogged((error ? "~" : string.Empty) + message);
            }
        }

        public static void LogEvent(string message) {
            AnalyticsManager.LogEvent(AnalyticsEvents.Custom, message);
        }

        #region delayed_call
        //----------------------time_events--------------------------
        public delegate void DelayedCallback();

        /// <summary>
        /// Waits in scaled time through WaitForSeconds, so the callback is held back while
        /// Time.timeScale is 0.
        /// </summary>
        public void DelayedCall(DelayedCallback callback, float t) {
            StartCoroutine(WaitAndExecute(callback, t));
        }
        IEnumerator WaitAndExecute(DelayedCallback callback, float t) {
            yield return new WaitForSeconds(t);
            callback();
        }
        //----------------------time_events--------------------------
        #endregion
        #region Listeners_methods

        public static void SendBannerAvailable(AdNetwork net, bool is_available) {
            // The network is reported to AdsInterop by its enum name.
            AdsInterop.BannerEvent(net.ToString(), is_available);
        }

        /// <summary>
        /// Reapplies the stored banner state when a provider's readiness changes, so a requested
        /// banner appears as soon as some provider becomes ready.
        /// </summary>
        private void  BannerReadyChanged() {
            UpdateBannerAds();
        }

        /// <summary>
        /// Because only shown interstitials are counted, failed attempts do not advance toward the
        /// next home ad.
        /// </summary>
        private void InterstitialShown() {
            IncrementCounter(AdType.Interstitial);
            AdsInterop.InterstitialShown();
        }

        private void OnInterClosed() {            
            AdsInterop.InterstitialClosed();
        }

        public static void SendInterstitialAvailable(AdNetwork net, bool is_available) {
            AdsInterop.InterstitialEvent(net.ToString(), is_available);
        }

        /// <summary>
        /// Same counting rule as InterstitialShown, for rewarded ads.
        /// </summary>
        private void RewardedShown() {
            IncrementCounter(AdType.Rewarded);
            AdsInterop.RewardedShown();
        }

        private void OnRewardedCompleted() {
            AdsInterop.RewardedCompleted();
        }

        private void OnRewardedClosed() {
            AdsInterop.RewardedClosed();
        }

        public static void SendRewardedAvailable(AdNetwork net, bool is_available) {
            AdsInterop.RewardedEvent(net.ToString(), is_available);
        }

        /// <summary>
        /// Reapplies the stored native state when a provider's readiness changes.
        /// </summary>
        private void NativeReadyChanged() {
            UpdateNativeAds();
        }

        public static void SendNativeAvailable(AdNetwork net, bool is_available) {
            AdsInterop.NativeEvent(net.ToString(), is_available);
        }
        #endregion
    }
}
