// The boot scene and the main menu: what their scene files hold, made in code.
using FenveFen;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GamePlayer
{
    public static class Menus
    {
        public static void InitScene()
        {
            Build.MainCamera(5f);
            Services();
        }

        /// <summary>
        /// The objects that live through the whole game (InitScene's). A scene started directly, as the editor does,
        /// gets them too, so that it runs with its saves loaded.
        /// </summary>
        public static void Services()
        {
            if (SceneLoader.Instance) return;
            GameObject services = Build.Object("Services");
            services.AddComponent<PauseManager>();
            services.AddComponent<ExternalLinksManager>();
            services.AddComponent<KeyListener>();
            Canvas canvas = Build.Canvas("FaderCanvas", services.transform);
            var fader = Build.Image("Fader", canvas.transform, 0f, 0f, Screen.width, Screen.height, Color.black).gameObject.AddComponent<CanvasGroup>();
            fader.alpha = 0f;
            fader.gameObject.SetActive(false);
            services.AddComponent<SceneLoader>().Set("fader", fader);
            // the ads: the manager of the networks, and the front the scenes call (with its AdEventsListener); the front's
            // object carries the lasting EventSystem, for which SpaceShooterLevelController turns its scene's own off
            Build.Object("AdsManager").AddComponent<AdsManager>();
            GameObject ads = Build.Object("ManagerGoogle");
            ads.AddComponent<EventSystem>();
            ads.AddComponent<ManagerGoogle>();
            Build.Object("GoogleAnalytics").AddComponent<GoogleAnalytics>();
        }

        public static void MainMenu()
        {
            Services();
            Build.MainCamera(5f);
            Build.Object("EventSystem").AddComponent<EventSystem>();
            var menu = Build.Object("MainMenu").AddComponent<MainMenuController>();
            Transform canvas = Build.Canvas("Canvas").transform;
            Build.Button("PlayButton", canvas, 0f, 100f, menu.Play).gameObject.AddComponent<ButtonClickSound>();

            RectTransform settings = Build.Rect("Settings", canvas, -600f, -400f, 400f, 200f);
            Toggle(settings, "SoundsToggle", AudioToggle.Toggles.Sounds, 0f);
            Toggle(settings, "MusicToggle", AudioToggle.Toggles.Music, 100f);
            Toggle(settings, "VibroToggle", AudioToggle.Toggles.Vibro, 200f);

            GameObject clearMenu = Build.Object("ClearSavesMenu", canvas);
            var clear = clearMenu.AddComponent<ClearSavesMenu>();
            Build.Button("ClearSavesButton", canvas, 600f, -400f, clear.ShowMenu);
            Canvas back = Build.Canvas("Back", clearMenu.transform);
            clear.BackObject = back.gameObject;
            clear.PanelRaycaster = back.GetComponent<GraphicRaycaster>();
            clear.BackPanel = Build.Image("BackPanel", back.transform, 0f, 0f, Screen.width, Screen.height, Color.black);
            clear.QuitMenuPanel = Build.Rect("QuitMenuPanel", back.transform, 0f, 0f, 800f, 400f);
            Build.Text("Question", clear.QuitMenuPanel, 0f, 80f, "Clear all progress?");
            Build.Button("OkButton", clear.QuitMenuPanel, -150f, -80f, clear.OkPressed);
            Build.Button("CancelButton", clear.QuitMenuPanel, 150f, -80f, clear.CancelPressed);
            clear.mainMenuController = menu;
        }

        static void Toggle(Transform parent, string name, AudioToggle.Toggles type, float x)
        {
            GameObject go = Build.Image(name, parent, x, 0f, 80f, 80f, Color.white).gameObject;
            go.AddComponent<Toggle>();
            go.AddComponent<AudioToggle>().ToggleType = type;
            go.AddComponent<ButtonClickSound>();
        }
    }
}
