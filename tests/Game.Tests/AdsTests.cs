using System;
using System.Collections.Generic;
using System.Linq;
using FenveFen;
using Platformer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Kind = FenveFen.AdProviderStandIn.AdKind;

namespace Game.Tests
{
    /// <summary>
    /// The ad plumbing, on the ad test screens' scene (Sample) with the persistent services: the scenes' calls go through
    /// ManagerGoogle and AdsInterop to AdsManager and the stand-in networks, in which only the test's own call makes an ad loaded.
    /// </summary>
    public class AdsTests : NoErrorsLogged
    {
        /// <summary>
        /// Every message AdsManager logs during this test. Several asserts compare whole strings,
        /// so a change to AdsManager's wording breaks them.
        /// </summary>
        readonly List<string> log = new List<string>();
        /// <summary>
        /// Counted from AdsInterop's events. A request that finds no ad still raises the closed
        /// event: the first interstitial click with no ad gives (shown, closed) = (0, 1).
        /// </summary>
        int interstitialsShown, interstitialsClosed;

        public AdsTests()
        {
            AdsManager.OnMessageLogged += log.Add;
            AdsInterop.OnInterstitialShown += CountShown;
            AdsInterop.OnInterstitialClosed += CountClosed;
        }

        /// <summary>
        /// Detaching comes before base.Dispose because the base asserts that Errors is empty and
        /// throws on failure; the other order would leave these handlers on the static events.
        /// </summary>
        public override void Dispose()
        {
            AdsManager.OnMessageLogged -= log.Add;
            AdsInterop.OnInterstitialShown -= CountShown;
            AdsInterop.OnInterstitialClosed -= CountClosed;
            base.Dispose();
        }

        /// <summary>
        /// These are method groups, not inline lambdas, so that the -= in Dispose removes the same
        /// delegates that the constructor added.
        /// </summary>
        void CountShown() => interstitialsShown++;
        void CountClosed() => interstitialsClosed++;

        /// <summary>The Sample scene, after its first frame (ManagerGoogle starts the networks, which fail to load any ad).</summary>
        static void LoadSample()
        {
            Fixture.Load("Sample");
            EngineHost.Frame();
        }


        /// <summary>
        /// A missing path ends in a NullReferenceException on GetComponent, not in Click's "no
        /// object at" message.
        /// </summary>
        static T Find<T>(string path) where T : Component => EngineHost.FindPath(path).GetComponent<T>();

        /// <summary>
        /// A map from network name to whether that network holds a loaded ad of that kind. An entry
        /// turns false once that network's ad is shown, so tests read it to see which network
        /// served a request.
        /// </summary>
        static Dictionary<string, bool> Ready(AdEventsListener.EventSource kind) => AdEventsListener.Instance.GetAdReady(kind);

        // ---- the rewarded offer (RewardetManager, as the map and the level checkpoint call it) ----

        [Fact]
        public void WithNoRewardedAdTheOfferIsNotAvailableAndGivesNoReward()
        {
            LoadSample();
            int crystals = SaveManager.GetTotalCrystals(), closed = 0;
            Assert.False(RewardetManager.IsRewardedReady());

            // OnRewardedClosed is a static settable callback. With no ad it runs once, and the
            // crystals stay as they were.
            RewardetManager.OnRewardedClosed = () => closed++;
            RewardetManager.ShowReward();

            Assert.Equal(1, closed);
            Assert.Equal(crystals, SaveManager.GetTotalCrystals());
            Assert.Contains("ShowRewarded: use_home_ads False", log);
        }

        [Fact]
        public void ACompletedRewardedAdGivesTheRewardOnce()
        {
            LoadSample();
            int crystals = SaveManager.GetTotalCrystals();
            Assert.True(AdProviderStandIn.LoadAdForTest(AdNetwork.GoogleAds, Kind.Rewarded));
            Assert.True(RewardetManager.IsRewardedReady());

            RewardetManager.ShowReward();

            // A completed rewarded ad through the plain ShowReward adds 20 crystals and uses up
            // the loaded ad.
            Assert.Equal(crystals + 20, SaveManager.GetTotalCrystals());
            Assert.False(RewardetManager.IsRewardedReady());
            // the next rewarded ad, asked for by another screen, is not this offer's
            AdProviderStandIn.LoadAdForTest(AdNetwork.GoogleAds, Kind.Rewarded);
            // The demo's RewardedButton shows the freshly loaded ad. The crystal count stays at
            // crystals + 20, so RewardetManager does not pay a second time for an ad it did not
            // ask for.
            Click("Canvas/AdsDemo/RewardedButton");
            Assert.Equal(crystals + 20, SaveManager.GetTotalCrystals());
            Assert.False(RewardetManager.IsRewardedReady());
        }

        [Fact]
        public void AnOfferWithItsOwnRewardGetsItOnceAndNotTheClosedAnswer()
        {
            // the checkpoint's and the chest's form: their own reward, and their own answer for a closed ad
            LoadSample();
            int crystals = SaveManager.GetTotalCrystals(), done = 0, closed = 0;
            // Only HomeAds has an ad. GoogleAds comes before it in the default order but has none,
            // so the offer is still ready.
            AdProviderStandIn.LoadAdForTest(AdNetwork.HomeAds, Kind.Rewarded);
            Assert.True(RewardetManager.IsRewardedReady(), "a home ad is ready when the networks before it have none");

            RewardetManager.OnRewardedClosed = () => closed++;
            // With a callback given, a completed ad runs that callback once instead of adding
            // crystals, and OnRewardedClosed is not called.
            RewardetManager.ShowReward(() => done++);

            Assert.Equal((1, 0), (done, closed));
            Assert.Equal(crystals, SaveManager.GetTotalCrystals());
        }

        // the map's offer: the crystal shop's rewarded-ad button (GUIManager.ShowReward)
        [Fact]
        public void TheMapsRewardedOfferGivesItsCrystalsOnlyForACompletedAdAndOnce()
        {
            // The save is set up from the boot scene, then Restart (which, unlike Load, keeps the
            // save folder) starts the map on 10 crystals with an empty attack object.
            Fixture.Load("InitScene");
            SaveManager.SetCurrentAttackObject(string.Empty);
            SaveManager.SetTotalCrystals(10);
            SaveManager.SaveData();
            Fixture.Restart("SpaceMapNew");
            EngineHost.Run(1.5f);
            // This opens the crystal shop and presses its reward button, waiting 1.2 s after each
            // click for the panel to react.
            void Offer()
            {
                Click("CrystalsShopButton");
                EngineHost.Run(1.2f);
                Click("CrystalShop/RewardButton");
                EngineHost.Run(1.2f);
            }

            Offer();
            Assert.Contains("ShowRewarded: use_home_ads False", log);
            Assert.Equal(10, SaveManager.GetTotalCrystals());
            // With no ad, the shop still closes and the count stays at 10.
            Assert.False(EngineHost.FindPath("CrystalShop").activeInHierarchy);

            AdProviderStandIn.LoadAdForTest(AdNetwork.GoogleAds, Kind.Rewarded);
            Offer();
            // A completed ad gives 10 + 20 = 30. The third offer, with no ad loaded, leaves it at
            // 30.
            Assert.Equal(30, SaveManager.GetTotalCrystals());
            Assert.False(RewardetManager.IsRewardedReady());
            Offer();
            Assert.Equal(30, SaveManager.GetTotalCrystals());
        }

        // the level's offer: a checkpoint bought by a rewarded ad (PlatformerUI.BuySavePointByAd), online
        static void OpenCheckpointOffer()
        {
            // The move stick's base is at (310, 140) and its reach is 100, so x = 410 pushes it
            // fully right.
            EngineHost.Touch(410f, 140f); // the movement joystick pushed right
            // This runs at most 900 frames, 15 s at 60 frames a second, walking right until the
            // checkpoint's save message opens.
            for (int frame = 0; frame < 900 && !PlatformerUI.Instance.isSaveMessageOpen; frame++) EngineHost.Frame();
            EngineHost.Release();
            EngineHost.Frame();
        }

        /// <summary>
        /// scene comes back null while no checkpoint is saved on IcePlanet.
        /// </summary>
        static void SavedPoint(out string scene, out int point) => SaveManager.GetSavedPointOnPlanet("IcePlanet", out scene, out point);

        [Fact]
        public void ACheckpointIsBoughtByACompletedAdOnlyAndTheOfferShowsTheAdLoading()
        {
            Fixture.Load("IcePlanet_Start");
            // The offer shows its "Loading..." text only when the engine reports a network
            // connection.
            EngineHost.SetInternetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
            EngineHost.Run(2f);
            OpenCheckpointOffer();
            var loading = Find<Text>("SavePointPanel/Loading");
            Assert.True(loading.gameObject.activeSelf, "online with no ad: the offer shows the ad loading");
            EngineHost.Run(1f);
            Assert.StartsWith("Loading...", loading.text);

            Assert.Null(GameObject.Find("HelpMessage"));
            // Tapping buy with no ad loaded shows the HelpMessage icon. The panel stays open, the
            // button stays usable and nothing is saved.
            Click("SavePointPanel/BuyForAd");
            EngineHost.Run(0.5f);
            Assert.NotNull(GameObject.Find("HelpMessage")); // the "not available" icon over the ad button
            Assert.True(PlatformerUI.Instance.isSaveMessageOpen);
            Assert.True(Find<Button>("SavePointPanel/BuyForAd").interactable, "online, the offer stays");
            SavedPoint(out string scene, out _);
            Assert.Null(scene);

            AdProviderStandIn.LoadAdForTest(AdNetwork.GoogleAds, Kind.Rewarded);
            // Within 1.1 s of the ad loading, the offer hides its loading text.
            EngineHost.Run(1.1f);
            Assert.False(loading.gameObject.activeSelf);
            Click("SavePointPanel/BuyForAd");
            EngineHost.Run(1.5f);
            // A completed ad closes the message, unpauses the game and saves point 1 in
            // IcePlanet_Start.
            Assert.False(PlatformerUI.Instance.isSaveMessageOpen);
            Assert.False(PlatformerUI.Instance.isGamePaused);
            SavedPoint(out scene, out int point);
            Assert.Equal(("IcePlanet_Start", 1), (scene, point));

            // the next checkpoint's offer has no ad to show: no reward is carried over
            OpenCheckpointOffer();
            Click("SavePointPanel/BuyForAd");
            EngineHost.Run(1f);
            SavedPoint(out scene, out point);
            Assert.Equal(1, point);
        }

        // ---- interstitials and banners: ManagerGoogle -> AdsInterop -> AdsManager -> the networks ----

        [Fact]
        public void AnInterstitialGoesToTheFirstNetworkWithOneInTheSettingsOrder()
        {
            LoadSample();
            Click("Canvas/AdsDemo/InterstitialButton");
            // No network has an ad, so nothing is shown, yet the closed event still fires once.
            Assert.Equal((0, 1), (interstitialsShown, interstitialsClosed));

            // NeatPlug has none: the next network that has one shows it
            AdProviderStandIn.LoadAdForTest(AdNetwork.HomeAds, Kind.Interstitial);
            Click("Canvas/AdsDemo/InterstitialButton");
            // HomeAds serves this request, and its readiness entry then drops to false.
            Assert.Equal((1, 2), (interstitialsShown, interstitialsClosed));
            Assert.False(Ready(AdEventsListener.EventSource.Interstitial)["HomeAds"]);

            // both have one: NeatPlug comes first, unless home ads are asked for
            AdProviderStandIn.LoadAdForTest(AdNetwork.NeatPlug, Kind.Interstitial);
            AdProviderStandIn.LoadAdForTest(AdNetwork.HomeAds, Kind.Interstitial);
            Click("Canvas/AdsDemo/InterstitialButton");
            // With both networks loaded, NeatPlug, first in the order, serves the request and
            // HomeAds keeps its ad.
            Assert.Equal(new Dictionary<string, bool> { ["NeatPlug"] = false, ["HomeAds"] = true }, Ready(AdEventsListener.EventSource.Interstitial));
            AdProviderStandIn.LoadAdForTest(AdNetwork.NeatPlug, Kind.Interstitial);
            // The HomeToggle makes the demo ask for home ads, which puts HomeAds ahead of
            // NeatPlug. After the next click, HomeAds is spent and NeatPlug stays ready. Totals: 3
            // shown, 4 closed.
            Click("Canvas/AdsDemo/HomeToggle");
            Click("Canvas/AdsDemo/InterstitialButton");
            Assert.Equal(new Dictionary<string, bool> { ["NeatPlug"] = true, ["HomeAds"] = false }, Ready(AdEventsListener.EventSource.Interstitial));
            Assert.Equal((3, 4), (interstitialsShown, interstitialsClosed));
        }

        [Fact]
        public void EverySeventhInterstitialTriesHomeAdsFirst()
        {
            LoadSample();
            Assert.Equal(7, HomeAdsSettings.GetAdInterval(HomeAdsSettings.IntervalParams.HOME_INTERSTITIAL_INTERVAL));
            AdProviderStandIn.LoadAdForTest(AdNetwork.HomeAds, Kind.Interstitial);
            for (int shown = 1; shown <= 6; shown++)
            {
                AdProviderStandIn.LoadAdForTest(AdNetwork.NeatPlug, Kind.Interstitial);
                // The second argument true skips the wait between interstitials that the next test
                // checks, so all these calls show an ad within one frame.
                ManagerGoogle.Instance.ShowFullscreenBanner(false, true);
                // Shows 1 to 6 all go to NeatPlug, and HomeAds' one ad stays loaded.
                Assert.True(Ready(AdEventsListener.EventSource.Interstitial)["HomeAds"], $"interstitial {shown} should be NeatPlug's");
            }
            AdProviderStandIn.LoadAdForTest(AdNetwork.NeatPlug, Kind.Interstitial);
            ManagerGoogle.Instance.ShowFullscreenBanner(false, true);
            // On show 7, the interval of 7 sends the request to HomeAds first and NeatPlug's ad
            // stays unused.
            Assert.False(Ready(AdEventsListener.EventSource.Interstitial)["HomeAds"]);
            Assert.True(Ready(AdEventsListener.EventSource.Interstitial)["NeatPlug"]);
            Assert.Equal(7, interstitialsShown);
        }

        [Fact]
        public void AnUnforcedInterstitialWaitsForTheIntervalSinceTheLastOne()
        {
            LoadSample();
            AdProviderStandIn.LoadAdForTest(AdNetwork.NeatPlug, Kind.Interstitial);
            // The first unforced call shows at once.
            ManagerGoogle.Instance.ShowFullscreenBanner(false, false);
            Assert.Equal((1, 1), (interstitialsShown, interstitialsClosed));

            AdProviderStandIn.LoadAdForTest(AdNetwork.NeatPlug, Kind.Interstitial);
            EngineHost.Run(30f);
            // 30 s after the last one is too soon: the request is refused and only the closed
            // count rises.
            ManagerGoogle.Instance.ShowFullscreenBanner(false, false);
            Assert.Equal((1, 2), (interstitialsShown, interstitialsClosed));
            // The reset restarts the wait from now rather than clearing it. Even 70 s after the
            // last shown ad, 40 s after the reset is still refused.
            ManagerGoogle.Instance.ResetLastInterstitialTime(); // as after a rewarded video
            EngineHost.Run(40f);
            ManagerGoogle.Instance.ShowFullscreenBanner(false, false);
            Assert.Equal((1, 3), (interstitialsShown, interstitialsClosed));
            EngineHost.Run(21f);
            // At 61 s after the reset the ad loaded back at the 30 s wait is shown. The required
            // interval therefore lies between 40 s and 61 s.
            ManagerGoogle.Instance.ShowFullscreenBanner(false, false);
            Assert.Equal((2, 4), (interstitialsShown, interstitialsClosed));
        }

        [Fact]
        public void TheBannerPanelTakesTheShownBannersSizeAndPlace()
        {
            LoadSample();
            var panel = Find<RectTransform>("Canvas/BannerPanel");
            Click("Canvas/AdsDemo/ShowBannerButton");
            // No network has a banner, so the panel keeps a zero size.
            Assert.Equal(Vector2.zero, panel.sizeDelta);

            // a banner loads while one is asked for: NeatPlug has none, so the next network's is shown
            AdProviderStandIn.LoadAdForTest(AdNetwork.HomeAds, Kind.Banner);
            Assert.Contains("HomeAds: banner shown at Bottom_Centered, Standard_banner_320x50", log);
            // The numbers fit the 320x50 banner with a 5-unit margin on each side: 320 + 10 = 330
            // and 50 + 10 = 60. The panel is offset 5 outward from the bottom edge, and by (5, 5)
            // once moved to the top right.
            Assert.Equal(new Vector2(330f, 60f), panel.sizeDelta);
            Assert.Equal(new Vector2(0.5f, 0f), panel.pivot);
            Assert.Equal(new Vector2(0.5f, 0f), panel.anchorMin);
            Assert.Equal(new Vector2(0f, -5f), panel.anchoredPosition);

            Click("Canvas/AdsDemo/TopRightButton");
            Assert.Equal(new Vector2(1f, 1f), panel.anchorMax);
            Assert.Equal(new Vector2(5f, 5f), panel.anchoredPosition);

            // the first network in the order takes over as soon as it has one
            AdProviderStandIn.LoadAdForTest(AdNetwork.NeatPlug, Kind.Banner);
            // NeatPlug's banner replaces HomeAds' as soon as it loads, and HomeAds' banner is
            // hidden.
            Assert.Contains("NeatPlug: banner shown at Top_Right, Standard_banner_320x50", log);
            Assert.Contains("HomeAds: banner hidden", log);

            Click("Canvas/AdsDemo/HideBannerButton");
            // Hiding resets the panel to a zero size.
            Assert.Equal(Vector2.zero, panel.sizeDelta);
            Assert.Contains("NeatPlug: banner hidden", log);

            // the native ad, when the banner toggle is off
            Click("Canvas/AdsDemo/BannerToggle");
            AdProviderStandIn.LoadAdForTest(AdNetwork.HomeAds, Kind.Native);
            Click("Canvas/AdsDemo/ShowBannerButton");
            // With the banner toggle off, the native ad is shown instead. The panel takes its
            // size, with an offset of 8 rather than 5.
            Assert.Equal(new Vector2(336f, 96f), panel.sizeDelta);
            Assert.Equal(new Vector2(0f, -8f), panel.anchoredPosition);
        }

        // ---- remote settings: nothing is fetched ----

        [Fact]
        public void WithNothingFetchedTheNetworksRunOnTheDefaultSettings()
        {
            LoadSample();
            // The defaults are: order NeatPlug, GoogleAds, HomeAds; intervals 7, 0, 7, 0 in
            // IntervalParams order; and no default id for HomeAds natives or GoogleAds banners.
            Assert.Equal(new[] { AdNetwork.NeatPlug, AdNetwork.GoogleAds, AdNetwork.HomeAds }, AdsSettings.GetProvidersList());
            Assert.Equal(new[] { 7, 0, 7, 0 }, Enum.GetValues<HomeAdsSettings.IntervalParams>().Select(HomeAdsSettings.GetAdInterval));
            var ids = AdsSettings.GetSettings(Enum.GetValues<ProviderParams>());
            Assert.Equal("ca-app-pub-0000000000000000/NEATPLUG_BANNER_ID", ids[ProviderParams.NEATPLUG_BANNER_ID]);
            Assert.Equal("ca-app-pub-0000000000000000/GOOGLEADS_REWARDED_ID", ids[ProviderParams.GOOGLEADS_REWARDED_ID]);
            Assert.False(ids.ContainsKey(ProviderParams.HOMEADS_NATIVE_ID) || ids.ContainsKey(ProviderParams.GOOGLEADS_BANNER_ID));
        }

        [Fact]
        public void TheProjectSettingsGiveTheOrderAndIdsWhenNothingIsFetched()
        {
            // The shared project settings are replaced for this test. The finally block puts back
            // the exact arrays so that later tests see the defaults.
            ProjectSettingsContainer settings = ProjectSettingsManager.settings;
            AdNetwork[] order = settings.providers_order;
            var ids = settings.android_provider_settings;
            try
            {
                // GoogleAds is left out of the order, so it makes no requests and logs nothing.
                settings.providers_order = new[] { AdNetwork.HomeAds, AdNetwork.NeatPlug };
                settings.android_provider_settings = new[]
                {
                    new ProjectSettingsContainer.ProviderSettings { param = ProviderParams.NEATPLUG_BANNER_ID, value = "project-banner" },
                    new ProjectSettingsContainer.ProviderSettings { param = ProviderParams.NEATPLUG_INTERSTITIAL_ID, value = "" },
                };
                LoadSample();
                Assert.Equal(settings.providers_order, AdsSettings.GetProvidersList());
                Assert.Contains("NeatPlug: Banner request failed (project-banner): no network, no ad loaded", log);
                // An empty value in the project settings falls back to the default id rather than
                // being used as is.
                Assert.Contains("NeatPlug: Interstitial request failed (ca-app-pub-0000000000000000/NEATPLUG_INTERSTITIAL_ID): no network, no ad loaded", log);
                Assert.DoesNotContain(log, m => m.StartsWith("GoogleAds:"));

                // HomeAds now comes first
                AdProviderStandIn.LoadAdForTest(AdNetwork.NeatPlug, Kind.Interstitial);
                AdProviderStandIn.LoadAdForTest(AdNetwork.HomeAds, Kind.Interstitial);
                // With HomeAds first in the order, it serves the forced interstitial and
                // NeatPlug's ad stays ready.
                ManagerGoogle.Instance.ShowFullscreenBanner(false, true);
                Assert.True(Ready(AdEventsListener.EventSource.Interstitial)["NeatPlug"]);
            }
            finally
            {
                // AdsSettings keeps an id it was given for the rest of the process: give back the default one
                settings.android_provider_settings = new[]
                {
                    new ProjectSettingsContainer.ProviderSettings { param = ProviderParams.NEATPLUG_BANNER_ID, value = "ca-app-pub-0000000000000000/NEATPLUG_BANNER_ID" },
                };
                AdsSettings.LoadSavedParams();
                settings.providers_order = order;
                settings.android_provider_settings = ids;
            }
        }

        [Fact]
        public void SavedHomeAdIdsAreReadFromJsonWithoutThisGamesOwn()
        {
            // HomeAdsSettings keeps what it read for the rest of the process (static, as in a Unity session), so this
            // test alone writes home interstitial ids, and no other test reads them
            LoadSample();
            // The saved value is a JSON array of bundle/value pairs. Of the three entries, the one
            // for this game's own bundle and the one without a value are dropped, which leaves
            // exactly one id.
            PlayerPrefs.SetString(nameof(ProviderParams.HOMEADS_INTERSTITIAL_ID),
                "[{\"bundle\": \"com.studio.other\", \"value\": \"home-inter-other\"}," +
                $" {{\"bundle\": \"{Application.bundleIdentifier}\", \"value\": \"home-inter-self\"}}," +
                " {\"bundle\": \"com.studio.noid\"}]");
            PlayerPrefs.Save();
            // The game is restarted so that it reads the saved string when it starts.
            Fixture.Restart("Sample");
            EngineHost.Frame();

            Assert.Equal(new[] { "home-inter-other" }, HomeAdsSettings.GetIDs(ProviderParams.HOMEADS_INTERSTITIAL_ID));
            Assert.Contains("HomeAds: HOMEADS_INTERSTITIAL_ID: 1 home ad ids", log);
            Assert.Contains("HomeAds: Interstitial request failed (home-inter-other): no network, no ad loaded", log);
            // Only the interstitial ids were saved, so the banner still requests with its default
            // id.
            Assert.Contains("HomeAds: Banner request failed (ca-app-pub-0000000000000000/HOMEADS_BANNER_ID): no network, no ad loaded", log);
        }

        [Fact]
        public void ASettingReadFromAStringGoesToItsVariable()
        {
            float interval = 10f;
            bool enabled = false;
            int count = 3;
            // ReadFromString writes into the variable it is called on, so for these value types it
            // must be a ref extension. Each call parses the string to the variable's own type.
            interval.ReadFromString("2.5");
            enabled.ReadFromString("True");
            count.ReadFromString("7");
            Assert.Equal((2.5f, true, 7), (interval, enabled, count));
        }

        // ---- the ad test screens ----

        [Fact]
        public void TheAdEventsScreenShowsEachNetworksState()
        {
            LoadSample();
            Toggle[] Toggles(string holder) => EngineHost.FindPath("Canvas/AdEvents/" + holder).GetComponentsInChildren<Toggle>();
            string Labels(string holder) => string.Join(",", Toggles(holder).Select(t => t.GetComponentInChildren<Text>().text));
            // Each kind lists only the networks that have it: no GoogleAds banners or
            // interstitials, and no NeatPlug rewarded.
            Assert.Equal("NeatPlug,HomeAds", Labels("Banners"));
            Assert.Equal("NeatPlug,HomeAds", Labels("Interstitials"));
            Assert.Equal("GoogleAds,HomeAds", Labels("Rewarded"));
            // Natives starts empty and gets a toggle only once a network reports a native ad.
            Assert.Empty(Toggles("Natives"));
            Assert.All(Toggles("Banners").Concat(Toggles("Interstitials")).Concat(Toggles("Rewarded")), t =>
            {
                Assert.False(t.isOn);
                // An off toggle is red and a loaded ad turns it on and green, as the rewarded
                // toggle shows next.
                Assert.Equal(Color.red, t.targetGraphic.color);
            });

            AdProviderStandIn.LoadAdForTest(AdNetwork.GoogleAds, Kind.Rewarded);
            Toggle rewarded = Toggles("Rewarded")[0];
            Assert.True(rewarded.isOn);
            Assert.Equal(Color.green, rewarded.targetGraphic.color);

            // reopened, the screen reads the states it missed
            EngineHost.FindPath("Canvas/AdEvents").SetActive(false);
            // While the screen is inactive, the demo shows the rewarded ad and HomeAds loads a
            // native. On reactivation the screen reads both states.
            Click("Canvas/AdsDemo/RewardedButton");
            AdProviderStandIn.LoadAdForTest(AdNetwork.HomeAds, Kind.Native);
            EngineHost.FindPath("Canvas/AdEvents").SetActive(true);
            Assert.False(rewarded.isOn);
            Assert.Equal("HomeAds", Labels("Natives"));
            Assert.True(Toggles("Natives")[0].isOn);
        }

        [Fact]
        public void TheMediationScreenStartsItsNetworkWithTheChosenIdsAndShowsItsInterstitial()
        {
            LoadSample();
            var label = Find<Text>("Canvas/MediationTest/ShowInterButton/Label");
            var logger = Find<Text>("Canvas/MediationTest/Log");
            var networks = Find<Dropdown>("Canvas/MediationTest/Networks");
            Assert.Equal("Ad is loading", label.text);
            Assert.Equal("None", networks.options[0].text);
            Assert.Equal("AdMob", networks.options[1].text);

            // Choosing AdMob starts GoogleAds with the screen's own ids. Both of its requests
            // fail, and the failures appear in the screen's log text.
            networks.value = 1;
            Assert.Contains("GoogleAds: Interstitial request failed (ca-app-pub-3940256099942544/4411468910)", logger.text);
            Assert.Contains("GoogleAds: Banner request failed (ca-app-pub-3940256099942544/6300978111)", logger.text);
            Assert.Equal("Ad is loading", label.text);

            Assert.True(AdProviderStandIn.LoadAdForTest(AdNetwork.GoogleAds, Kind.Interstitial));
            // The button's label follows the screen's network: "Show inter" while its interstitial
            // is loaded, "Ad is loading" again once that ad is shown.
            Assert.Equal("Show inter", label.text);
            Click("Canvas/MediationTest/ShowInterButton");
            Assert.Contains("*** Interstitial shown ***", logger.text);
            Assert.Contains("*** Interstitial closed ***", logger.text);
            Assert.Equal("Ad is loading", label.text);
            Assert.Equal(0, interstitialsShown); // its own network, not the game's

            Click("Canvas/MediationTest/GoToGameButton");
            EngineHost.Run(0.1f);
            // GoToGame reaches MainMenu within 0.1 s.
            Assert.Equal("MainMenu", Scene);
            Assert.NotNull(EngineHost.FindPath("Canvas/PlayButton"));
        }

        // ---- the analytics of the services: sent through WWW, which fails here ----

        [Fact]
        public void GoogleAnalyticsLastsThroughTheGameAndLogsThatItsEventCouldNotBeSent()
        {
            Fixture.Load("InitScene");
            EngineHost.Run(1f);
            Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            // The implicit bool conversion of a UnityEngine.Object is true only for an object that
            // exists and has not been destroyed.
            Assert.True(GoogleAnalytics.Instance, "the services hold it, past the boot scene");

            GoogleAnalytics.Instance.LogEvent("Map", "Open planet");
            EngineHost.Frame();
            // The failed send is logged one frame after LogEvent as the run's only error.
            Assert.Equal("GoogleAnalytics: error sending event - Cannot connect to destination host (no network)", Assert.Single(Errors));
            // Clearing the expected error keeps NoErrorsLogged.Dispose from failing the test.
            Errors.Clear();
        }
    }
}
