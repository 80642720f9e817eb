/*
 * Persistent singleton facade the game uses for ads. It turns game requests into AdsInterop calls
 * and allows a non-forced interstitial only once per interstitial_interval unscaled seconds. It
 * remembers which banner and native slots are visible and where, and computes the screen space a
 * shown banner takes from AdEventsListener's availability records. Any change in visibility,
 * layout, or reported banner or native availability raises the static OnBannerChanged so UI such
 * as BannerListener can lay itself out again. Ads are requested in Start, after the Awake calls of
 * objects loaded with it.
 */
using System;
using UnityEngine;

namespace FenveFen {
    /// <summary>
    /// Ensures an AdEventsListener sits on the same object, which supplies the availability records
    /// that IsAnyReady reads through its singleton.
    /// </summary>
    [RequireComponent(typeof(AdEventsListener))]
    public class ManagerGoogle : MonoBehaviour {

        public static ManagerGoogle Instance;

        public static Action OnBannerChanged;

        [SerializeField]
        private bool children_tagged = false;
        [SerializeField]
        private bool for_families = false;
        [SerializeField]
        private float interstitial_interval = 60.0f; // seconds, unscaled

        /// <summary>
        /// Negative infinity makes since_last infinite on the first call, so the interval never
        /// holds back the first interstitial.
        /// </summary>
        private float last_interstitial_time = float.NegativeInfinity;

        private bool small_banner_visible = false;
        private AdsInterop.AdPosition small_banner_pos = AdsInterop.AdPosition.Bottom_Centered;
        private AdsInterop.AdSize small_banner_size = AdsInterop.AdSize.Standard_banner_320x50;

        private bool native_banner_visible = false;
        private AdsInterop.AdPosition native_banner_pos = AdsInterop.AdPosition.Bottom_Centered;
        private AdsInterop.AdSize native_banner_size = AdsInterop.AdSize.Native_banner_minimal_320x80;

        private void Awake() {
            if(Instance == null) {
                Instance = this;
                DontDestroyOnLoad(gameObject);
                AdsInterop.OnInterstitialShown += InterstitialShown;
                AdEventsListener.OnAdEvent += OnAdEvent;
            } else {
                AdsManager.LogMessage("Not allowed multiple instances of ManagerGoogle");
                // A duplicate destroys its whole GameObject here, including the AdEventsListener
                // required on it.
                Destroy(gameObject);
            }
        }

        private void Start() {
            // Only the registered instance initialises ads, so InitialiseAds is never requested by
            // a duplicate.
            if(Instance == this) {
                AdsInterop.InitialiseAds(true, children_tagged, for_families);
            }
        }

        private void OnDestroy() {
            if(Instance == this) {
                AdsInterop.OnInterstitialShown -= InterstitialShown;
                AdEventsListener.OnAdEvent -= OnAdEvent;
                Instance = null;
            }
        }

        #region fullscreen
        public void ShowFullscreenBanner(bool is_home, bool force) {
            // Example: with interval 60 and the last ad shown at 100 s, a call at 130 s gives
            // since_last 30 and a non-forced request is skipped; a call at 170 s goes through.
            float since_last = Time.unscaledTime - last_interstitial_time;
            if(!force && since_last < interstitial_interval) {
                AdsManager.LogMessage("ManagerGoogle: interstitial skipped, the last one was " + since_last + " s ago");
                // Reports a close even when skipping, so code that waits for the interstitial to
                // finish carries on as if one had shown and closed.
                AdsInterop.InterstitialClosed();
                return;
            }
            // The timer is not reset here; it restarts only when the provider reports
            // InterstitialShown, so a request that never shows leaves the next one unblocked.
            AdsInterop.ShowInterstitialAd(is_home);
        }

        /// <summary>
        /// Starts the interval now without any ad, which delays the next non-forced interstitial by
        /// a full interval.
        /// </summary>
        public void ResetLastInterstitialTime() {
            last_interstitial_time = Time.unscaledTime;
        }

        private void InterstitialShown() {
            last_interstitial_time = Time.unscaledTime;
        }

        public void ShowRewardedVideoAd(bool is_home) {
            AdsInterop.ShowRewarded(is_home);
        }

        public bool IsRewardedReady() {
            // True when any network's latest rewarded report was available; false if no
            // AdEventsListener exists.
            return IsAnyReady(AdEventsListener.EventSource.Rewarded);
        }
        #endregion

        #region banners
        public void ShowSmallBanner(bool is_home) {
            // The flag is set before the request, so listeners that call GetBannerLayout already
            // count the banner as wanted. They still get zero size until some banner network
            // reports available.
            small_banner_visible = true;
            AdsInterop.ShowBannerAd(is_home);
            BannerChanged();
        }

        public void HideSmallBanner(bool destroy) {
            small_banner_visible = false;
            AdsInterop.HideBannerAd();
            BannerChanged();
        }

        public void RefreshSmallBanner(AdsInterop.AdPosition ad_pos, AdsInterop.AdSize ad_size) {
            // Stored so GetBannerLayout can report the new anchor and size without asking the
            // provider.
            small_banner_pos = ad_pos;
            small_banner_size = ad_size;
            AdsInterop.RefreshBannerAd(ad_pos, ad_size);
            BannerChanged();
        }

        public void ShowNativeBanner(bool is_home) {
            native_banner_visible = true;
            AdsInterop.ShowNativeAd(is_home);
            BannerChanged();
        }

        public void HideNativeBanner(bool destroy) {
            native_banner_visible = false;
            AdsInterop.HideNativeAd();
            BannerChanged();
        }

        public void RefreshNativeBanner(AdsInterop.AdPosition ad_pos, AdsInterop.AdSize ad_size) {
            native_banner_pos = ad_pos;
            native_banner_size = ad_size;
            AdsInterop.RefreshNativeAd(ad_pos, ad_size);
            BannerChanged();
        }

        /// <summary>
        /// The small banner takes priority over the native one. Example: small banner at Top_Left
        /// with a banner network available gives 320x50 at (0, 1). If only a native network is
        /// available and the native slot is visible, the result is 320x80 at the native anchor.
        /// Otherwise it is zero size at the small banner's anchor.
        /// </summary>
        public void GetBannerLayout(out Vector2 size, out Vector2 anchor) {
            if(small_banner_visible && IsAnyReady(AdEventsListener.EventSource.Banner)) {
                size = GetSize(small_banner_size);
                anchor = GetAnchor(small_banner_pos);
            } else if(native_banner_visible && IsAnyReady(AdEventsListener.EventSource.Native)) {
                size = GetSize(native_banner_size);
                anchor = GetAnchor(native_banner_pos);
            } else {
                size = Vector2.zero;
                anchor = GetAnchor(small_banner_pos);
            }
        }

        /// <summary>
        /// Width and height are those written in the enum names; any other value falls back to
        /// 320x50.
        /// </summary>
        public static Vector2 GetSize(AdsInterop.AdSize ad_size) {
            switch(ad_size) {
                case AdsInterop.AdSize.Native_banner_minimal_320x80:
                    return new Vector2(320, 80);
                case AdsInterop.AdSize.Standard_banner_320x50:
                default:
                    return new Vector2(320, 50);
            }
        }

        /// <summary>
        /// Anchors are normalised (x, y), with (0, 0) at bottom-left and (1, 1) at top-right; any
        /// other value falls back to bottom-centre.
        /// </summary>
        public static Vector2 GetAnchor(AdsInterop.AdPosition ad_pos) {
            switch(ad_pos) {
                case AdsInterop.AdPosition.Top_Centered:
                    return new Vector2(0.5f, 1.0f);
                case AdsInterop.AdPosition.Top_Right:
                    return new Vector2(1.0f, 1.0f);
                case AdsInterop.AdPosition.Top_Left:
                    return new Vector2(0.0f, 1.0f);
                case AdsInterop.AdPosition.Bottom_Right:
                    return new Vector2(1.0f, 0.0f);
                case AdsInterop.AdPosition.Bottom_Left:
                    return new Vector2(0.0f, 0.0f);
                case AdsInterop.AdPosition.Bottom_Centered:
                default:
                    return new Vector2(0.5f, 0.0f);
            }
        }

        private void OnAdEvent(string net, AdEventsListener.EventSource src, bool available) {
            // Only banner and native availability affect layout, so interstitial and rewarded
            // reports are ignored here.
            if(src == AdEventsListener.EventSource.Banner || src == AdEventsListener.EventSource.Native) {
                BannerChanged();
            }
        }

        private void BannerChanged() {
            if(OnBannerChanged != null) {
                OnBannerChanged();
            }
        }
        #endregion

        private bool IsAnyReady(AdEventsListener.EventSource src) {
            // Reads a copy of the availability map; ContainsValue(true) holds if at least one
            // network's latest report for src was available.
            return AdEventsListener.Instance != null && AdEventsListener.Instance.GetAdReady(src).ContainsValue(true);
        }
    }
}
