// The ad test screens' scene (Sample): AdsDemo's buttons that ask ManagerGoogle for each kind of ad, with a panel that
// follows the banner; AdEventsGUI's toggles, one for each network and kind of ad; MediationTest's AdMob wrapper with its
// list of mediation ids and its log. A scene of the studio's ads sample, started directly (it leaves for InitScene).
using FenveFen;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GamePlayer
{
    /// <summary>
    /// Builds the Sample scene in code: one canvas holding three side-by-side panels, each carrying
    /// an ads component with its fields and button listeners filled in directly.
    /// </summary>
    public static class AdScreens
    {
        /// <summary>
        /// Services comes first and returns early when a SceneLoader instance already exists, so
        /// the lasting objects are created only when this scene starts the game.
        /// </summary>
        public static void Sample()
        {
            Menus.Services();
            Build.MainCamera(5f);
            // This scene's own EventSystem sits beside the one Services puts on the ManagerGoogle
            // object.
            Build.Object("EventSystem").AddComponent<EventSystem>();
            Transform canvas = Build.Canvas("Canvas").transform;
            AdsDemo(canvas);
            AdEvents(canvas);
            Mediation(canvas);
        }

        static void AdsDemo(Transform canvas)
        {
            // AdsDemo on the left (x -600), AdEvents in the middle, MediationTest on the right (x
            // 600).
            RectTransform panel = Build.Rect("AdsDemo", canvas, -600f, 0f, 600f, 1000f);
            var demo = panel.gameObject.AddComponent<AdsDemo>();
            // The banner toggle starts on and the home-ads toggle off; both go through the Toggle
            // helper below.
            demo.banner_toggle = Toggle(Build.Rect("BannerToggle", panel, -150f, 400f, 280f, 60f).gameObject, "Banner (off: native)", true);
            demo.home_toggle = Toggle(Build.Rect("HomeToggle", panel, 150f, 400f, 280f, 60f).gameObject, "Home ads", false);
            // Each button calls an AdsDemo method straight away, so no inspector wiring is needed.
            Build.Button("InterstitialButton", panel, -150f, 300f, demo.ShowInterstitial);
            Build.Button("RewardedButton", panel, 150f, 300f, demo.ShowRewarded);
            Build.Button("ShowBannerButton", panel, -150f, 200f, demo.ShowBanner);
            Build.Button("HideBannerButton", panel, 150f, 200f, demo.HideBanner);
            Build.Button("TopLeftButton", panel, -200f, 100f, demo.MoveAdsToTopLeft);
            Build.Button("TopButton", panel, 0f, 100f, demo.MoveAdsToTop);
            Build.Button("TopRightButton", panel, 200f, 100f, demo.MoveAdsToTopRight);
            Build.Button("BottomLeftButton", panel, -200f, 0f, demo.MoveAdsToBottomLeft);
            Build.Button("BottomButton", panel, 0f, 0f, demo.MoveAdsToBottom);
            Build.Button("BottomRightButton", panel, 200f, 0f, demo.MoveAdsToBottomRight);
            // Placed on the canvas rather than the demo panel, with zero size and a black colour
            // until its controller changes it.
            Build.Image("BannerPanel", canvas, 0f, 0f, 0f, 0f, Color.black).gameObject.AddComponent<BannerPanelController>();
        }

        static void AdEvents(Transform canvas)
        {
            RectTransform panel = Build.Rect("AdEvents", canvas, 0f, 200f, 600f, 600f);
            var events = panel.gameObject.AddComponent<AdEventsGUI>();
            // A RectTransform is added before the Toggle helper runs, so the prefab is a 280 by 60
            // UI element like the demo toggles, with an empty label.
            GameObject prefab = EngineHost.Prefab("AdToggle");
            prefab.AddComponent<RectTransform>().sizeDelta = new Vector2(280f, 60f);
            events.toggle_prefab = Toggle(prefab, "", false).gameObject;
            // The four holders are stacked 100 units apart, from y 200 down to y -100, one per
            // kind of ad.
            events.banner_holder = Build.Rect("Banners", panel, 0f, 200f, 600f, 100f);
            events.native_holder = Build.Rect("Natives", panel, 0f, 100f, 600f, 100f);
            events.interstitial_holder = Build.Rect("Interstitials", panel, 0f, 0f, 600f, 100f);
            events.rewarded_holder = Build.Rect("Rewarded", panel, 0f, -100f, 600f, 100f);
        }

        static void Mediation(Transform canvas)
        {
            RectTransform panel = Build.Rect("MediationTest", canvas, 600f, 0f, 600f, 1000f);
            var test = panel.gameObject.AddComponent<MediationTest>();
            var networks = Build.Image("Networks", panel, 0f, 400f, 400f, 80f, Color.white).gameObject.AddComponent<Dropdown>();
            // The dropdown's selection change is wired to OnDropdownChange by code.
            networks.onValueChanged.AddListener(test.OnDropdownChange);
            Button inter = Build.Button("ShowInterButton", panel, 0f, 300f, test.ShowInter);
            // An empty label as a child of the interstitial button, handed to the test component
            // as btn_lbl.
            test.btn_lbl = Build.Text("Label", inter.transform, 0f, 0f, "");
            Build.Button("ShowBannerButton", panel, -150f, 200f, test.ShowBanner);
            Build.Button("HideBannerButton", panel, 150f, 200f, test.HideBanner);
            Build.Button("GoToGameButton", panel, 0f, 100f, test.GoToGame);
            // The log starts empty.
            test.logger = Build.Text("Log", panel, 0f, -200f, "");
        }

        /// <summary>A toggle with its label on a UI element; its image is the graphic that shows its state.</summary>
        static Toggle Toggle(GameObject go, string label, bool isOn)
        {
            // Works on any GameObject: a new rect for the demo toggles, or the prefab above; the
            // Image added next becomes the graphic whose look shows the toggle's state.
            var toggle = go.AddComponent<Toggle>();
            toggle.targetGraphic = go.AddComponent<Image>();
            toggle.isOn = isOn;
            // The label is a child placed at the element's local origin.
            Build.Text("Label", go.transform, 0f, 0f, label);
            return toggle;
        }
    }
}
