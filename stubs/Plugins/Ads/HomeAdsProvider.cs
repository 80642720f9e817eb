// Stand-in for the in-house ("home") ads service's wrapper (ads of the studio's other apps: banner, interstitial, native,
// rewarded), written from the game's calls in src/ (AdsManager through IAdProvider and IHomeAdsProvider), not from the
// service. No ad is ever loaded: every request fails, every show answers false (see AdProviderStandIn). The home ad ids
// that AdsManager passes (HomeAdsSettings' lists) are kept and used before the settings' single id.
using System.Collections.Generic;

namespace FenveFen {
    public class HomeAdsProvider : AdProviderStandIn, IHomeAdsProvider {

        private readonly Dictionary<ProviderParams, string[]> home_ids = new Dictionary<ProviderParams, string[]>();

        public override AdNetwork GetNetworkType() {
            return AdNetwork.HomeAds;
        }

        protected override Dictionary<AdKind, ProviderParams> ServedKinds() {
            return new Dictionary<AdKind, ProviderParams>() {
                { AdKind.Banner, ProviderParams.HOMEADS_BANNER_ID },
                { AdKind.Interstitial, ProviderParams.HOMEADS_INTERSTITIAL_ID },
                { AdKind.Native, ProviderParams.HOMEADS_NATIVE_ID },
                { AdKind.Rewarded, ProviderParams.HOMEADS_REWARDED_ID },
            };
        }

        public void SetHomeAdsIDs(ProviderParams param, string[] ids) {
            home_ids[param] = ids ?? new string[0];
            Log(param + ": " + home_ids[param].Length + " home ad ids");
            foreach(KeyValuePair<AdKind, ProviderParams> served in ServedKinds()) {
                if(served.Value == param && IsInitialised()) {
                    RequestAd(served.Key);
                }
            }
        }

        protected override string GetAdId(AdKind kind) {
            string[] ids;
            if(home_ids.TryGetValue(ServedKinds()[kind], out ids) && ids.Length > 0 && !string.IsNullOrEmpty(ids[0])) {
                return ids[0];
            }
            return base.GetAdId(kind);
        }
    }
}
