/*
 * A test screen that lets a tester pick an ad network entry from a dropdown and re-initialise a
 * Google ads provider with that entry's banner and interstitial unit ids. The constructor builds
 * the provider and the table of ids per entry. Start wires the provider's interstitial events to
 * the button label and the log, fills the dropdown, and subscribes to AdsManager log messages.
 * Choosing an entry matches its ids to the provider's required parameters by name and calls Init,
 * and later interstitial events update the button. GoToGame hides the banner, destroys this screen
 * and loads the init scene.
 */
using FenveFen;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MediationTest : MonoBehaviour
{
    /// <summary>
    /// Pair of ad unit ids for one network entry. SetOptions replaces an empty id with a default
    /// test id.
    /// </summary>
    public class AdID
    {
        public string banner_id;

        public string inter_id;

        public AdID(string banner, string inter)
        {
            this.banner_id = banner;
            this.inter_id = inter;
        }
    }

    private const string admob_test_banner = "ca-app-pub-3940256099942544/6300978111";

    private const string admob_test_interstitial = "ca-app-pub-3940256099942544/4411468910";

    private const string leadbolt_interstitial = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";

    private const string leadbolt_rewarded = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";

    public Text btn_lbl;

    public Text logger;

    private Dropdown dropdown;

    private IAdProvider ad_provider;

    /// <summary>
    /// Keyed by the text shown in the dropdown, which is how SetProviderParams finds the ids for a
    /// chosen option.
    /// </summary>
    private Dictionary<string, AdID> AdNetworkParams;

    /// <summary>
    /// Builds the provider and the id table when the object is constructed, before any Unity
    /// callback such as Awake runs.
    /// </summary>
    public MediationTest()
    {
        ad_provider = new GoogleAdsProvider();
        Dictionary<string, AdID> dictionary = new Dictionary<string, AdID>();
        dictionary.Add("AdMob", new AdID(string.Empty, string.Empty));
        dictionary.Add("MobFoxSDK", new AdID("ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX", "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX"));
        dictionary.Add("MobFox_c", new AdID("ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX", "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX"));
        dictionary.Add("InMobi_p", new AdID("ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX", "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX"));
        dictionary.Add("InMobi_c", new AdID("ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX", "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX"));
        dictionary.Add("ChartBoost", new AdID(string.Empty, "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX"));
        dictionary.Add("ChartBoost_Live", new AdID(string.Empty, "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX"));
        dictionary.Add("ChartBoost_p", new AdID(string.Empty, "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX"));
        dictionary.Add("UnityAds_c", new AdID(string.Empty, "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX"));
        dictionary.Add("Vungle_p", new AdID(string.Empty, "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX"));
        dictionary.Add("Vungle_c", new AdID(string.Empty, "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX"));
        dictionary.Add("Vungle_p2", new AdID(string.Empty, "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX"));
        dictionary.Add("Vungle_c2", new AdID(string.Empty, "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX"));
        dictionary.Add("AdColonySDK", new AdID(string.Empty, "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX"));
        dictionary.Add("FB_c", new AdID("ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX", "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX"));
        dictionary.Add("FB Prankster", new AdID("ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX", "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX"));
        dictionary.Add("FB_Kindergarten", new AdID("ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX", "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX"));
        dictionary.Add("FB_Test", new AdID("ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX", "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX"));
        dictionary.Add("Kidoz", new AdID("ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX", "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX"));
        dictionary.Add("Kidoz Fishing", new AdID("ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX", "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX"));
        AdNetworkParams = dictionary;
    }

    private void Awake()
    {
        dropdown = GetComponentInChildren<Dropdown>();
    }

    private void OnEnable()
    {
        // Ensures a DelayedCallHandler exists by adding one to this object when no instance is
        // registered.
        if (DelayedCallHandler.Instance == null)
        {
            base.gameObject.AddComponent<DelayedCallHandler>();
        }
    }

    private void InitProvider()
    {
        if (ad_provider != null)
        {
            ad_provider.OnInterstitialEvent += OnInterstitialEvent;
            ad_provider.OnInterstitialShown += OnInterstitialShown;
            ad_provider.OnInterstitialClosed += OnInterstitialClosed;
        }
    }

    private void OnInterstitialShown()
    {
        OnMessageLogged("*** Interstitial shown ***");
    }

    private void OnInterstitialClosed()
    {
        OnMessageLogged("*** Interstitial closed ***");
    }

    /// <summary>
    /// Any availability report from the provider, whatever the network, switches the button label
    /// between the loading and ready texts.
    /// </summary>
    private void OnInterstitialEvent(AdNetwork network, bool available)
    {
        EnableButton(available);
    }

    /// <summary>
    /// Index 0 is the "None" entry, so network options start at index 1 in the dictionary's
    /// enumeration order. Blank ids are written back into the shared AdID objects, so later lookups
    /// also see the defaults.
    /// </summary>
    private void SetOptions()
    {
        if (dropdown != null)
        {
            List<Dropdown.OptionData> list = new List<Dropdown.OptionData>
            {
                new Dropdown.OptionData("None")
            };
            foreach (KeyValuePair<string, AdID> current in AdNetworkParams)
            {
                if (string.IsNullOrEmpty(current.Value.banner_id))
                {
                    current.Value.banner_id = admob_test_banner;
                }
                if (string.IsNullOrEmpty(current.Value.inter_id))
                {
                    current.Value.inter_id = admob_test_interstitial;
                }
                list.Add(new Dropdown.OptionData(current.Key));
            }
            dropdown.ClearOptions();
            dropdown.AddOptions(list);
        }
    }

    private void Start()
    {
        // The button reads as loading until the provider reports an interstitial as available.
        EnableButton(false);
        InitProvider();
        SetOptions();
        AdsManager.OnMessageLogged += OnMessageLogged;
    }

    private void OnDestroy()
    {
        AdsManager.OnMessageLogged -= OnMessageLogged;
    }

    void OnMessageLogged(string message)
    {
        if (logger != null)
        {
            CheckLoggerLength();
            // Each line is prefixed with the local time in long format.
            logger.text += DateTime.Now.ToLongTimeString() + " " + message + '\n';
        }
        Debug.Log(message);
    }

    void CheckLoggerLength()
    {
        // Once the log passes 16000 characters, the oldest 6000 are dropped, so 16500 characters
        // become 10500. The cut can fall in the middle of a line.
        if (logger.text.Length > 16000)
        {
            logger.text = logger.text.Remove(0, 6000);
        }
    }

    public void ShowInter()
    {
        if (ad_provider != null)
        {
            ad_provider.ShowInterstitialAd();
        }
    }

    public void ShowBanner()
    {
        if (ad_provider != null)
        {
            ad_provider.ShowBannerAd(true);
        }
    }

    public void HideBanner()
    {
        if (ad_provider != null)
        {
            ad_provider.ShowBannerAd(false);
        }
    }

    private void EnableButton(bool param)
    {
        if (btn_lbl)
        {
            btn_lbl.text = ((!param) ? "Ad is loading" : "Show inter");
        }
    }

    public void OnDropdownChange(int val)
    {
        // Index 0 ("None") and indexes out of range are ignored, so choosing None leaves the
        // provider as it was.
        if (dropdown != null && val > 0 && val < dropdown.options.Count)
        {
            SetProviderParams(dropdown.options[val].text);
        }
    }

    private void SetProviderParams(string net)
    {
        Debug.Log("SetAdmobParams for " + net);
        if (ad_provider != null && AdNetworkParams.ContainsKey(net))
        {
            EnableButton(false);
            // Parameters are matched by the text of their enum names. The first whose name
            // contains BANNER_ID gets the banner id, and the first whose name contains
            // INTERSTITIAL_ID gets the interstitial id. Any other parameter is left out of
            // settings.
            ProviderParams[] necessaryParams = ad_provider.GetNecessaryParams();
            Dictionary<ProviderParams, string> settings = new Dictionary<ProviderParams, string>();
            bool interstitialSet = false;
            bool bannerSet = false;
            for (int i = 0; i < necessaryParams.Length; i++)
            {
                if (!bannerSet && necessaryParams[i].ToString().Contains("BANNER_ID"))
                {
                    settings.Add(necessaryParams[i], AdNetworkParams[net].banner_id);
                    bannerSet = true;
                }
                if (!interstitialSet && necessaryParams[i].ToString().Contains("INTERSTITIAL_ID"))
                {
                    settings.Add(necessaryParams[i], AdNetworkParams[net].inter_id);
                    interstitialSet = true;
                }
            }
            // Re-initialises the provider with only the collected ids. The button stays at the
            // loading text until the provider raises an interstitial event.
            ad_provider.Init(true, true, false, settings);
        }
    }

    public void GoToGame()
    {
        // Hides the banner first so it does not stay on screen after this screen is destroyed and
        // the scene named by Scenes.InitScene loads.
        HideBanner();
        Destroy(gameObject);
        SceneManager.LoadScene(Scenes.InitScene.ToString());
    }
}
