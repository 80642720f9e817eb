/*
 * Enumerations that name the ad networks and the setting keys a provider may need, such as banner,
 * interstitial, native and rewarded unit IDs for each network.
 */
namespace FenveFen {
    public enum AdNetwork { NeatPlug, GoogleAds, HomeAds }

    public enum ProviderParams {
        NEATPLUG_BANNER_ID,
        NEATPLUG_INTERSTITIAL_ID,
        GOOGLEADS_BANNER_ID,
        GOOGLEADS_INTERSTITIAL_ID,
        GOOGLEADS_REWARDED_ID,
        HOMEADS_BANNER_ID,
        HOMEADS_INTERSTITIAL_ID,
        HOMEADS_NATIVE_ID,
        HOMEADS_REWARDED_ID,
    }
}
