/*
 * Holds the ad network order and per-provider parameters, layered from built-in defaults, project
 * settings and remote config values. Init loads the saved values, calls FirebaseManager.FetchData,
 * then loads the home-ad IDs. AdsManager reads the order through GetProvidersList and each
 * provider's values through GetSettings. The class also provides extension methods that overwrite
 * a value only when a string parses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FenveFen {
    public static class AdsSettings {

        private const string providers_order_param = "PROVIDERS_ORDER";

        private static AdNetwork[] providers_order;

        private static Dictionary<ProviderParams, string> InitialParams;

        /// <summary>
        /// Built-in defaults used until LoadSavedParams overrides them.
        /// </summary>
        static AdsSettings() {
            providers_order = new AdNetwork[] { AdNetwork.NeatPlug, AdNetwork.GoogleAds, AdNetwork.HomeAds };
            InitialParams = new Dictionary<ProviderParams, string>() {
                { ProviderParams.NEATPLUG_BANNER_ID, "ca-app-pub-0000000000000000/NEATPLUG_BANNER_ID" },
                { ProviderParams.NEATPLUG_INTERSTITIAL_ID, "ca-app-pub-0000000000000000/NEATPLUG_INTERSTITIAL_ID" },
                { ProviderParams.GOOGLEADS_REWARDED_ID, "ca-app-pub-0000000000000000/GOOGLEADS_REWARDED_ID" },
                { ProviderParams.HOMEADS_BANNER_ID, "ca-app-pub-0000000000000000/HOMEADS_BANNER_ID" },
                { ProviderParams.HOMEADS_INTERSTITIAL_ID, "ca-app-pub-0000000000000000/HOMEADS_INTERSTITIAL_ID" },
                { ProviderParams.HOMEADS_REWARDED_ID, "ca-app-pub-0000000000000000/HOMEADS_REWARDED_ID" }
            };
        }

        /// <summary>
        /// Saved and remote values are read before FetchData is called here, so this call uses
        /// whatever FirebaseManager returns at that moment.
        /// </summary>
        public static void Init() {
            LogMessage("AdsSettings initialize");
            LoadSavedParams();
            FirebaseManager.FetchData();
            HomeAdsSettings.Init();
        }

        public static void LoadSavedParams() {
            LoadInitialParams();
            LoadProvidersOrder();
        }

        /// <summary>
        /// Later writes win: project settings override the built-in defaults, then a remote value
        /// for each ProviderParams name overrides both. SetInitialParam skips empty values, so a
        /// missing remote value keeps the earlier one.
        /// </summary>
        private static void LoadInitialParams() {
            ProjectSettingsContainer.ProviderSettings[] settings = ProjectSettingsManager.settings.android_provider_settings;
            if(settings != null) {
                for(int i = 0; i < settings.Length; i++) {
                    SetInitialParam(settings[i].param, settings[i].value);
                }
            }
            Array enumValues = Enum.GetValues(typeof(ProviderParams));
            for(int i = 0; i < enumValues.Length; i++) {
                // Converts each enum value to its name and back, giving the ProviderParams whose
                // name serves as the remote key.
                ProviderParams enumType = (ProviderParams)Enum.Parse(typeof(ProviderParams), enumValues.GetValue(i).ToString());
                string remote = FirebaseManager.GetRemoteParam(enumType.ToString());
                SetInitialParam(enumType, remote);
            }
        }

        /// <summary>
        /// Null or empty values never replace an existing entry.
        /// </summary>
        private static void SetInitialParam(ProviderParams key, string val) {
            if(!string.IsNullOrEmpty(val)) {
                if(InitialParams.ContainsKey(key)) {
                    InitialParams[key] = val;
                } else {
                    InitialParams.Add(key, val);
                }
            }
        }

        /// <summary>
        /// A remote comma list such as "GoogleAds,HomeAds" becomes that order, and any name
        /// Enum.Parse does not recognise throws. Without a remote value the project settings order
        /// is used, and an empty result keeps the current order.
        /// </summary>
        private static void LoadProvidersOrder() {
            string s = FirebaseManager.GetRemoteParam(providers_order_param);
            List<AdNetwork> remote = new List<AdNetwork>();
            if(!string.IsNullOrEmpty(s)) {
                var splitted = s.Split(',');
                for(int i = 0; i < splitted.Length; i++) {
                    remote.Add((AdNetwork)Enum.Parse(typeof(AdNetwork), splitted[i].ToString()));
                }
            } else {
                remote.AddRange(ProjectSettingsManager.settings.providers_order);
            }
            if(remote != null && remote.Count > 0) {
                providers_order = remote.ToArray();
            }
        }

        private static void LogMessage(string message, bool error = false) {
            AdsManager.LogMessage("AdsSettings: " + message, error);
        }

        public static AdNetwork[] GetProvidersList() {
            return providers_order;
        }

        private static string GetLocalParam(string key) {
            return PlayerPrefs.GetString(key, string.Empty);
        }

        private static Dictionary<ProviderParams, string> GetParamsContainer() {
            return InitialParams;
        }

        /// <summary>
        /// Returns only the requested keys that have a value; missing keys are absent rather than
        /// mapped to null.
        /// </summary>
        public static Dictionary<ProviderParams, string> GetSettings(ProviderParams[] _params) {
            Dictionary<ProviderParams, string> ret = new Dictionary<ProviderParams, string>();
            for(int i = 0; i < _params.Length; i++) {
                string val = null;
                if(GetParamsContainer().TryGetValue(_params[i], out val)) {
                    ret.Add(_params[i], val);
                }
            }
            return ret;
        }

        private static void SetLocalParam(string key, string value) {
            LogMessage("Setting param " + key + " = " + value);
            PlayerPrefs.SetString(key, value);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Overwrites target only when val parses as a float in the current culture; otherwise
        /// target keeps its value.
        /// </summary>
        public static void ReadFromString(this ref float target, string val) {
            float num;
            if(float.TryParse(val, out num)) {
                target = num;
            }
        }
        /// <summary>
        /// Leaves target unchanged for empty or unparsable text; bool.TryParse accepts true or
        /// false in any letter case.
        /// </summary>
        public static void ReadFromString(this ref bool target, string val) {
            bool flag;
            if(!string.IsNullOrEmpty(val) && bool.TryParse(val, out flag)) {
                target = flag;
            }
        }
        /// <summary>
        /// Same rule for ints: "12" sets 12, while "1.5" leaves target as it was.
        /// </summary>
        public static void ReadFromString(this ref int target, string val) {
            int num;
            if(!string.IsNullOrEmpty(val) && int.TryParse(val, out num)) {
                target = num;
            }
        }
    }
} //FenveFen
