// Stand-in for the cross-promotion plug-in's PromoPlugin.ServiceUtils. A stand-in written from the game's call in src/
// (HomeAdsSettings.FilterIds keeps the in-house ("home") ad IDs whose app bundle id IsAppAllowed), not a copy of the plug-in.
// Why this answer: home ads promote the studio's other apps, so an ad is allowed unless its app is one the player already
// has. Without a network or the device's app list, the only app known to be installed is this game itself
// (Application.bundleIdentifier): every other app is allowed.
using UnityEngine;

namespace PromoPlugin
{
    public static class ServiceUtils
    {
        public static bool IsAppAllowed(string bundleId) =>
            !string.IsNullOrEmpty(bundleId) && bundleId != Application.bundleIdentifier;
    }
}
