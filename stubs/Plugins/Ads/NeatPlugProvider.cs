// Stand-in for the NeatPlug AdMob plug-in's wrapper (banner and interstitial), written from the game's calls in src/
// (AdsManager), not from the SDK. No ad is ever loaded: every request fails, every show answers false (see AdProviderStandIn).
using System.Collections.Generic;

namespace FenveFen {
    public class NeatPlugProvider : AdProviderStandIn {

        public override AdNetwork GetNetworkType() {
            return AdNetwork.NeatPlug;
        }

        protected override Dictionary<AdKind, ProviderParams> ServedKinds() {
            return new Dictionary<AdKind, ProviderParams>() {
                { AdKind.Banner, ProviderParams.NEATPLUG_BANNER_ID },
                { AdKind.Interstitial, ProviderParams.NEATPLUG_INTERSTITIAL_ID },
            };
        }
    }
}
