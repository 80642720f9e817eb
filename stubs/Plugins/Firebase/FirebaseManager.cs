// Stand-in for the game's Firebase Remote Config wrapper FenveFen.FirebaseManager. A stand-in written from the game's calls in
// src/ (AdsSettings, HomeAdsSettings, GoogleAnalytics), not the Firebase SDK. No server is reachable: nothing is ever
// fetched, so every parameter answers empty ("") and the callers keep their local defaults.
using UnityEngine;

namespace FenveFen
{
    public static class FirebaseManager
    {
        public static string GetRemoteParam(string key) => "";

        public static void FetchData() => Debug.Log("FirebaseManager: no server is reachable, no remote config was fetched");
    }
}
