// Stand-in for the Google Mobile Ads (AdMob) SDK's wrapper (rewarded video), written from the game's calls in src/
// (AdsManager, MediationTest), not from the SDK. No ad is ever loaded: every request fails, every show answers false
// (see AdProviderStandIn).
using System.Collections.Generic;

namespace FenveFen {
    public class GoogleAdsProvider : AdProviderStandIn {

        public override AdNetwork GetNetworkType() {
            return AdNetwork.GoogleAds;
        }

        protected override Dictionary<AdKind, ProviderParams> ServedKinds() {
            return new Dictionary<AdKind, ProviderParams>() {
                { AdKind.Rewarded, ProviderParams.GOOGLEADS_REWARDED_ID },
            };
        }
    }
}
