// Stand-in for the Google Mobile Ads (AdMob) SDK's wrapper (banner, interstitial, rewarded video), written from the game's
// calls in src/ (AdsManager; MediationTest gives it its *BANNER_ID and *INTERSTITIAL_ID parameters), not from the SDK.
// No ad is ever loaded: every request fails, every show answers false (see AdProviderStandIn).
using System.Collections.Generic;

namespace FenveFen {
    public class GoogleAdsProvider : AdProviderStandIn {

        public override AdNetwork GetNetworkType() {
            return AdNetwork.GoogleAds;
        }

        protected override Dictionary<AdKind, ProviderParams> ServedKinds() {
            return new Dictionary<AdKind, ProviderParams>() {
                { AdKind.Banner, ProviderParams.GOOGLEADS_BANNER_ID },
                { AdKind.Interstitial, ProviderParams.GOOGLEADS_INTERSTITIAL_ID },
                { AdKind.Rewarded, ProviderParams.GOOGLEADS_REWARDED_ID },
            };
        }
    }
}
