/*
 * Supplies the intervals that decide when AdsManager switches a request to home ads, and the
 * home-ad IDs for each ad type. Intervals come from a remote config value and fall back to
 * built-in defaults. IDs are loaded from PlayerPrefs as JSON into four bundle-to-ID dictionaries,
 * one per home-ad parameter. GetIDs returns only the IDs whose bundle passes
 * PromoPlugin.ServiceUtils.IsAppAllowed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

namespace FenveFen {
    public static class HomeAdsSettings {

        public enum IntervalParams
        {
            HOME_INTERSTITIAL_INTERVAL,
            HOME_BANNER_INTERVAL,
            HOME_NATIVE_INTERVAL,
            HOME_REWARDED_INTERVAL,
        }

        private const string home_ads_db_param = "HOME_ADS_DB";
        private const string home_ids_root_param = "HOME_ADS";

        /// <summary>
        /// AdsManager subscribes to this while enabled and forwards each update to its home
        /// provider.
        /// </summary>
        public static Action<ProviderParams, string[]> OnHomeAdsIDsUpdated;

        private const int default_ad_interval = 7;

        /// <summary>
        /// Interstitial and native default to every seventh request. Banner and rewarded default to
        /// 0, which CanUseHome treats as never.
        /// </summary>
        static HomeAdsSettings() {
            ad_interval = new Dictionary<IntervalParams, int>() {
                { IntervalParams.HOME_INTERSTITIAL_INTERVAL, default_ad_interval },
                { IntervalParams.HOME_BANNER_INTERVAL, 0 },
                { IntervalParams.HOME_NATIVE_INTERVAL, default_ad_interval },
                { IntervalParams.HOME_REWARDED_INTERVAL, 0 },
            };
        }

        private static Dictionary<IntervalParams, int> ad_interval;

        public static void Init() {
            LoadSavedParams();
        }

        /// <summary>
        /// Order in which AdsManager pushes IDs and LoadAdsParams loads them; GetParamDic has a
        /// dictionary for each entry.
        /// </summary>
        public static ProviderParams[] home_ads_params = new ProviderParams[] { ProviderParams.HOMEADS_BANNER_ID, ProviderParams.HOMEADS_NATIVE_ID, ProviderParams.HOMEADS_INTERSTITIAL_ID, ProviderParams.HOMEADS_REWARDED_ID };

        /// <summary>
        /// Each of these maps an app bundle to its ad ID.
        /// </summary>
        private static Dictionary<string, string> home_ads_banners = new Dictionary<string, string>();
        private static Dictionary<string, string> home_ads_interstitials = new Dictionary<string, string>();
        private static Dictionary<string, string> home_ads_natives = new Dictionary<string, string>();
        private static Dictionary<string, string> home_ads_rewarded = new Dictionary<string, string>();

        /// <summary>
        /// Keeps the value of each pair whose key and value are non-empty and whose bundle is
        /// allowed. The output follows the dictionary's enumeration order.
        /// </summary>
        private static string[] FilterIds(Dictionary<string, string> ids) {
            List<string> ret = new List<string>();
            foreach(KeyValuePair<string, string> pair in ids) {
                if(!string.IsNullOrEmpty(pair.Key) && !string.IsNullOrEmpty(pair.Value) && PromoPlugin.ServiceUtils.IsAppAllowed(pair.Key)) {
                    ret.Add(pair.Value);
                }
            }
            return ret.ToArray();
        }

        public static void LoadSavedParams() {
            LoadAdsParams();
        }

        private static void LogMessage(string message, bool error = false) {
            AdsManager.LogMessage("HomeAdsSettings: " + message, error);
        }

        /// <summary>
        /// A remote value that parses as an int wins. Otherwise the built-in table is used, and 7
        /// applies only to a parameter missing from it. Example: remote "3" gives 3, while remote
        /// "x" for HOME_BANNER_INTERVAL gives 0.
        /// </summary>
        public static int GetAdInterval(IntervalParams param)
        {
            string fb_val = FirebaseManager.GetRemoteParam(param.ToString());
            int ret;
            if(!int.TryParse(fb_val, out ret) && !ad_interval.TryGetValue(param, out ret)) {
                ret = default_ad_interval;
            }
            return ret;
        }

        private static string default_home_ads_db = "https://homeads.example/";
        /// <summary>
        /// Returns null for a parameter without a dictionary, and an empty array when no ID passes
        /// the filter.
        /// </summary>
        public static string[] GetIDs(ProviderParams param) {
            string[] ret = null;
            Dictionary<string, string> ids = GetParamDic(param);
            if(ids != null) {
                ret = FilterIds(ids);
            }
            return ret;
        }

        private static string GetLocalParam(string key) {
            return PlayerPrefs.GetString(key, string.Empty);
        }

        /// <summary>
        /// Reads each child of the parsed JSON as an object with bundle and value fields; for
        /// example, [{"bundle":"a.b","value":"id1"}] gives {a.b: id1}. Entries missing either field
        /// are skipped, and a repeated bundle makes Dictionary.Add throw.
        /// </summary>
        private static Dictionary<string, string> GetIdsFromString(string json) {
            Dictionary<string, string> ret = new Dictionary<string, string>();
            JSONNode data = JSON.Parse(json);
            string str = "GetIdsFromString:\n";
            foreach(JSONNode pair in data.Childs) {
                string bundle = pair["bundle"];
                string id = pair["value"];
                if(!string.IsNullOrEmpty(bundle) && !string.IsNullOrEmpty(id)) {
                    str += id + " \t" + bundle + " \n";
                    ret.Add(bundle, id);
                }
            }
            LogMessage(str);
            return ret;
        }

        /// <summary>
        /// Logs an error and returns null for parameters that are not home-ad IDs.
        /// </summary>
        private static Dictionary<string, string> GetParamDic(ProviderParams param) {
            Dictionary<string, string> dic = null;
            switch(param) {                
                case ProviderParams.HOMEADS_BANNER_ID:
                    dic = home_ads_banners;
                    break;
                case ProviderParams.HOMEADS_INTERSTITIAL_ID:
                    dic = home_ads_interstitials;
                    break;
                case ProviderParams.HOMEADS_NATIVE_ID:
                    dic = home_ads_natives;
                    break;
                case ProviderParams.HOMEADS_REWARDED_ID:
                    dic = home_ads_rewarded;
                    break;
                default:
                    LogMessage("GetParamDic exception: No dictionary for " + param, true);
                    break;
            }
            return dic;
        }

        /// <summary>
        /// Replaces the dictionary's contents in place, so every holder of that dictionary sees the
        /// new IDs. Returns true only when the text is non-empty, yields at least one entry and
        /// differs from the current contents; otherwise the old IDs stay.
        /// </summary>
        private static bool SetIds(ProviderParams param, string json, ref Dictionary<string, string> dic) {
            if(json.Length > 0) {
                var ids = GetIdsFromString(json);
                LogMessage("Got IDs for " + param + " " + Utils.ConvertToString(ids));
                if(ids.Count > 0 && !AreDictionariesEqueal(ids, dic)) {
                    dic.Clear();
                    foreach(var pair in ids) {
                        dic.Add(pair.Key, pair.Value);
                    }
                    return true;
                }
            }
            return false;
        }

        private static bool AreDictionariesEqueal(Dictionary<string, string> dic1, Dictionary<string, string> dic2) {
            bool ret = true;
            if(dic1.Count == dic2.Count) {
                if(dic1.Count > 0) {
                    var enumerator1 = dic1.GetEnumerator();
                    var enumerator2 = dic2.GetEnumerator();
                    do {
                        if(enumerator1.Current.Key != enumerator2.Current.Key || enumerator1.Current.Value != enumerator2.Current.Value) {
                            ret = false;
                            break;
                        }
                    } while(enumerator1.MoveNext() && enumerator2.MoveNext());
                }
            } else {
                ret = false;
            }
            return ret;
        }
        private static void SetLocalParam(string key, string value) {
            LogMessage("Setting local param " + key + " = " + value);
            PlayerPrefs.SetString(key, value);
            PlayerPrefs.Save();
        }

        private static void LoadAdsParams() {
            for(int i = 0; i < home_ads_params.Length; i++) {
                var _dic = GetParamDic(home_ads_params[i]);
                if(_dic != null) {
                    LoadIds(home_ads_params[i], ref _dic);
                }
            }
        }

        /// <summary>
        /// Reads the PlayerPrefs key named after the parameter, such as HOMEADS_BANNER_ID. A
        /// missing key yields an empty string, which SetIds ignores.
        /// </summary>
        private static void LoadIds(ProviderParams param, ref Dictionary<string, string> dic) {
            string fb_data = GetLocalParam(param.ToString());
            SetIds(param, fb_data, ref dic);
        }
    }
}
