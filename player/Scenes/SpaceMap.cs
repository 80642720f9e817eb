// The space map (SpaceMapNew), the game's hub: what its scene file holds, made in code. Five planet systems along x,
// each with its planet, satellites, light, orbit and the line of arrows to the next one; two asteroid belts; the station
// with a stop for each ProgresStates value; the camera that the levels move; the GUI with its panels and chests; the
// results table that stays across scenes.
using System.Collections.Generic;
using System.Linq;
using FenveFen;
using Platformer.UI;
using SpaceMap;
using SpaceMap.Chests;
using Stores;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GamePlayer
{
    /// <summary>
    /// Builds the whole space map in code, one static helper per piece, and wires each piece into
    /// the managers that run it. The five systems, the asteroid belts, the station stops and the
    /// camera are all laid out along x from LevelX, so changing a stop moves every piece placed
    /// from it. Chained Set calls pair a member name with the object built for it.
    /// </summary>
    public static class SpaceMapScene
    {
        /// <summary>The station's stops and the camera's x, one for each ProgresStates value (1..9).</summary>
        public static readonly float[] LevelX = { 0f, 12f, 18f, 24f, 30f, 42f, 48f, 54f, 60f };
        /// <summary>
        /// Shared y of the station and its nine stops; the arrow lines sit half a unit above it, at
        /// -1.5.
        /// </summary>
        const float StopY = -2f;

        /// <summary>The planet systems in order: planet, scene, progress state, satellites.</summary>
        static readonly (string name, Scenes scene, int state, string[] satellites)[] Systems =
        {
            ("Jungle", Scenes.JunglePlanet_Forest, 1, new[] { "SATELITE1", "SATELITE2" }),
            ("Ice", Scenes.IcePlanet_Start, 2, new[] { "SATELITE3" }),
            ("Lava", Scenes.LavaPlanet_Start, 5, new[] { "SATELITE4" }),
            ("Water", Scenes.WaterPlanet_Start, 6, new[] { "SATELITE5", "SATELITE6" }),
            ("Stone", Scenes.StonePlanet_Outdoors, 9, new[] { "SATELITE7" }),
        };

        /// <summary>
        /// Order matters: Map needs the camera's transform for the crystal target, so MainCamera is
        /// assigned first, and Gui hands the FactoryManager to the upgrades panel, so that
        /// component is added before Gui runs.
        /// </summary>
        public static void SpaceMapNew()
        {
            // Called before any other object is built here.
            Menus.Services();
            Build.Object("EventSystem").AddComponent<EventSystem>();
            Build.Object("WorldTime").AddComponent<WorldTime>();
            // The results table is built before the GameManager.
            ResultsTable();
            GameObject game = Build.Object("GameManager");
            var manager = game.AddComponent<GameManager>();
            manager.crystalsToNext = new[] { 50, 150, 300, 500 };
            // The FactoryManager goes on the same GameManager object and is kept both on the
            // manager and, through Gui, in the upgrades panel.
            manager.FactoryManager = game.AddComponent<FactoryManager>();
            manager.MainCamera = MapCamera();
            manager.MapManager = Map(manager.MainCamera.transform);
            manager.GUIManager = Gui(manager.FactoryManager);
        }

        static CameraManager MapCamera()
        {
            // The camera starts over the first stop, LevelX[0] = 0, where the station also starts.
            Camera camera = Build.MainCamera(5f, LevelX[0]);
            camera.gameObject.AddComponent<CameraAspectResize>();
            var manager = camera.gameObject.AddComponent<CameraManager>();
            // The camera shares the same LevelX array as the station stops, so stop i and camera
            // position i always match.
            manager.LevelPositionsX = LevelX;
            manager.TimeToRescale = 1f;
            manager.TouchCamera = camera.gameObject.AddComponent<TouchCamera>();
            // Touch scrolling is clamped to the first and last stops, 0 to 60 on x.
            manager.TouchCamera.limitsMove = new ConstraintCoord(LevelX[0], LevelX[LevelX.Length - 1]);
            return manager;
        }

        // ---- the map ----

        static MapManager Map(Transform camera)
        {
            // The backdrop is 120 wide, centred at x 30, the midpoint of the 0..60 stops, so it
            // spans -30..90 and extends 30 past each end of the route.
            GameObject background = Build.Sprite("Background", null, 30f, 0f, 120f, 120f).gameObject;
            // The star sprite is a child of the background and is handed to the Background
            // component together with a rotating speed of 0.5.
            background.AddComponent<Background>().Set("childStars", Build.Sprite("Stars", background.transform, 0f, 0f, 120f, 120f)).RotatingSpeed = 0.5f;

            var map = Build.Object("Map").AddComponent<MapManager>();
            Transform wallet = Build.Object("CrystalTarget", camera).transform;   // where mined crystals fly: the wallet's corner of the view
            // The offset is in the camera's local space, so the target follows the camera as it
            // moves between stops.
            wallet.localPosition = new Vector3(-7.5f, 4f, 10f);
            // The lambda ignores the tuple and passes only its index; PlanetSystem reads
            // Systems[index] again, so AllSystemObjects keeps the table's order.
            map.AllSystemObjects = Systems.Select((s, i) => PlanetSystem(map.transform, i, wallet)).ToArray();
            // Each belt sits 3 past a stop: LevelX[2] + 3 = 21, between Ice at 12 and Lava at 30,
            // and LevelX[6] + 3 = 51, between Water at 42 and Stone at 60.
            map.AllAsteroidsBelt = new[] { Belt(map.transform, "Asteroids1", LevelX[2] + 3f), Belt(map.transform, "Asteroids2", LevelX[6] + 3f) };
            map.Station = Station(map.transform);
            return map;
        }

        /// <summary>
        /// Places a system at its state's stop and builds its planet, satellites, light, orbit and
        /// the arrow line towards the next system.
        /// </summary>
        static MapManager.PlanetSystem PlanetSystem(Transform map, int index, Transform wallet)
        {
            var s = Systems[index];
            // The x comes from the state, not the index: Jungle (state 1) sits at LevelX[0] = 0
            // and its line runs to Ice at LevelX[1] = 12, length 12. The last system, Stone, sits
            // at LevelX[8] = 60, and with no next system its line gets a length of 12, ending at
            // 72.
            float x = LevelX[s.state - 1], next = index + 1 < Systems.Length ? LevelX[Systems[index + 1].state - 1] : x + 12f;
            Transform root = Build.Object(s.name + "System", map, x, 0f).transform;
            // The planet is always first in planetInSystem, followed by the satellites in table
            // order.
            var planets = new List<BasePlanet> { Planet(root, index) };
            for (int k = 0; k < s.satellites.Length; k++) planets.Add(Satellite(root, s.satellites[k], k, x, wallet));
            return new MapManager.PlanetSystem
            {
                planetInSystem = planets.ToArray(),
                lightArea = Inactive(Build.Sprite("LightArea", root, 0f, 0.5f, 7f, 7f).gameObject),
                orbite = Inactive(Build.Sprite("Orbit", root, 0f, 0.5f, 5f, 5f).gameObject),
                progress = Line(root, next - x),
            };
        }

        static Planet Planet(Transform system, int index)
        {
            var s = Systems[index];
            GameObject go = Build.Sprite(s.name + "Planet", system, 0f, 0.5f, 2.5f, 2.5f).gameObject;
            // The collider radius of 1.25 is half the 2.5 sprite size.
            go.AddComponent<CircleCollider2D>().radius = 1.25f;
            var planet = go.AddComponent<Planet>();
            planet.SceneToLoad = s.scene;
            // NAME counts from 1 by table position, not by state, so Lava (index 2, state 5) gets
            // PLANET3.
            planet.NAME = "PLANET" + (index + 1);
            // Uses the system root's world x, so the panel camera stops over this system.
            planet.PanelCameraPositionX = system.position.x;
            planet.iconSprite = Icon(s.name);
            // Icon names are derived from the planet name, e.g. "JungleFriend" and "JungleWeapon".
            planet.infoIcon1 = Icon(s.name + "Friend");
            planet.infoIcon2 = Icon(s.name + "Weapon");
            planet.planetIndicators = Indicators(go.transform);
            return planet;
        }

        static Satelite Satellite(Transform system, string name, int index, float x, Transform wallet)
        {
            // The first satellite goes 2.5 left of the planet, any other one 2.5 right. No system
            // in the table has more than two satellites, so none overlap.
            GameObject go = Build.Sprite(name, system, index == 0 ? -2.5f : 2.5f, 3.2f, 0.8f, 0.8f).gameObject;
            go.AddComponent<CircleCollider2D>().radius = 0.5f;
            go.AddComponent<Miner>().minutesPerCrysttal = 5;
            var satellite = go.AddComponent<Satelite>();
            // Every satellite loads the same SpaceFly scene; the belts load it as well.
            satellite.SceneToLoad = Scenes.SpaceFly;
            satellite.NAME = name;
            // Satellites take the system's x passed in, so the panel centres on the planet's
            // system rather than on the satellite.
            satellite.PanelCameraPositionX = x;
            satellite.iconSprite = Icon(name);
            satellite.infoIcon1 = Icon(name + "Info1");
            satellite.infoIcon2 = Icon(name + "Info2");
            satellite.planetIndicators = Indicators(go.transform);
            satellite.underAttackEffect = Inactive(Build.Sprite("UnderAttack", go.transform, 0f, 0f, 1.2f, 1.2f).gameObject);
            satellite.miningSatelateEffect = Build.Sprite("MiningCrystal", go.transform, 0f, 0f, 0.3f, 0.3f).gameObject.AddComponent<MiningSatelateEffect>();
            // Mined crystals fly to the crystal target under the camera.
            satellite.miningSatelateEffect.endCrystall = wallet;
            // Deactivated only after the effect is fully wired.
            Inactive(satellite.miningSatelateEffect.gameObject);
            return satellite;
        }

        /// <summary>The world-space marks over a planet: attack and crystal icons, the mined-crystals fill, the attack glow.</summary>
        static PlanetUIIndicators Indicators(Transform planet)
        {
            Canvas canvas = Build.Canvas("Indicators", planet);
            canvas.renderMode = RenderMode.WorldSpace;
            // The 0.01 scale makes canvas units a hundredth of the planet's local units, so icons
            // at -150 sit 1.5 below the planet centre, just past its 1.25 radius, and the fill at
            // -200 sits 2 below it.
            canvas.transform.localScale = Vector3.one * 0.01f;
            var indicators = canvas.gameObject.AddComponent<PlanetUIIndicators>();
            indicators.attackIcon = Build.Image("AttackIcon", canvas.transform, -60f, -150f, 60f, 60f, Color.white);
            indicators.crystalIcon = Build.Image("CrystalIcon", canvas.transform, 60f, -150f, 60f, 60f, Color.white);
            // The fill image is a child of this object, so hiding the object hides the fill with
            // it.
            indicators.crystalsIndicatorObject = Inactive(Build.Object("CrystalsMined", canvas.transform));
            indicators.crystalAmountIndicator = Build.Image("Fill", indicators.crystalsIndicatorObject.transform, 0f, -200f, 120f, 20f, Color.green);
            indicators.fadeImageAttack = Inactive(Build.Image("AttackGlow", canvas.transform, 0f, 0f, 200f, 200f, new Color(1f, 0.3f, 0.2f, 0.5f)).gameObject);
            // The whole indicator canvas starts hidden.
            Inactive(canvas.gameObject);
            return indicators;
        }

        /// <summary>
        /// Lays a row of arrow sprites along the gap to the next system, relative to the system
        /// root.
        /// </summary>
        static BetweenPlanetLine Line(Transform system, float length)
        {
            const int cells = 20;
            var line = Build.Object("Line", system, 0f, StopY + 0.5f).AddComponent<BetweenPlanetLine>();
            line.lightlyArrow = Icon("LightArrow");
            // Twenty arrows sit at cell centres, (i + 0.5) * length / 20; for length 12 that is
            // 0.3, 0.9 and so on up to 11.7, so none lands exactly on either planet.
            line.All = Enumerable.Range(0, cells).Select(i => Build.Sprite("Arrow" + (i + 1), line.transform, (i + 0.5f) * length / cells, 0f, 0.3f, 0.3f)).ToList();
            return line;
        }

        static AsteroidsBelt Belt(Transform map, string name, float x)
        {
            // The sprite is placed at the belt's x in map space.
            GameObject go = Build.Sprite(name, map, x, 0.5f, 3f, 9f).gameObject;
            // The collider matches the 3 by 9 sprite.
            go.AddComponent<BoxCollider2D>().size = new Vector2(3f, 9f);
            var belt = go.AddComponent<AsteroidsBelt>();
            // The belt's name string is passed as asteroNumber, e.g. "Asteroids1".
            belt.asteroNumber = name;
            belt.TargetScene = Scenes.SpaceFly;
            belt.light = Build.Object("Light", go.transform).AddComponent<Light>();
            belt.lightSprites = Inactive(Build.Sprite("LightSprites", go.transform, 0f, 0f, 3f, 9f).gameObject);
            belt.iconSprite = Icon(name);
            belt.infoSprite1 = Icon(name + "Info1");
            belt.infoSprite2 = Icon(name + "Info2");
            return belt;
        }

        static SpaceStationBehaviour Station(Transform map)
        {
            // Stops are parented to the map, not to the station, so they stay put while the
            // station moves.
            Transform stops = Build.Object("StopPositions", map).transform;
            // The station starts at the first stop, x 0, y -2.
            SpriteRenderer model = Build.Sprite("Station", map, LevelX[0], StopY, 1.5f, 1f);
            GameObject go = model.gameObject;
            // A kinematic body is moved by code and ignores gravity and collisions with other
            // bodies.
            go.AddComponent<Rigidbody2D>().isKinematic = true;
            go.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 1f);
            var station = go.AddComponent<SpaceStationBehaviour>();
            // One stop per LevelX entry, named Stop1..Stop9, at the same x as the camera
            // positions.
            station.StopPositions = LevelX.Select((x, i) => Build.Object("Stop" + (i + 1), stops, x, StopY).transform).ToArray();
            station.model3d = model;
            station.Fire = Particles("Fire", go.transform);
            station.touchSprite = Build.Sprite("TouchHint", go.transform, 0f, 1f, 0.5f, 0.5f);
            // The touch hint starts hidden.
            Inactive(station.touchSprite.gameObject);
            station.arrowAnimation = Inactive(Build.Sprite("NextArrow", go.transform, 1.2f, 0f, 0.6f, 0.4f).gameObject);
            return station;
        }

        // ---- the GUI ----

        static GUIManager Gui(FactoryManager factory)
        {
            // Corner buttons sit at ±760 or ±480 x and ±480 y on this canvas.
            Transform canvas = Build.Canvas("GUI").transform;
            var gui = canvas.gameObject.AddComponent<GUIManager>();
            // Total crystals sit in the top-left corner, beside the crystal shop button.
            gui.Set("TotalCrystals", Build.Text("TotalCrystals", canvas, -760f, 480f, ""))
                .Set("crystalsFallParticle", Particles("CrystalsFall", canvas)).Set("crystalsPickUpParticle", Particles("CrystalsPickUp", canvas))
                .Set("crystalsSound", Clip("crystals_count"));
            Build.Button("CrystalsShopButton", canvas, -480f, 480f, gui.OpenCrystalsShop);
            Build.Button("ShopButton", canvas, 480f, 480f, gui.OpenShopHeals);
            Build.Button("UpgradesButton", canvas, 760f, 480f, gui.OpenSpaceshipUpgrades);
            Build.Button("SettingsButton", canvas, 760f, -480f, gui.OpenSettings);
            // The daily chest takes the bottom-left corner, opposite settings.
            DailyChest(canvas);
            gui.botMidPanel = BotPanel(canvas);
            gui.topMidPanel = TopPanel(canvas, gui, factory);
            gui.chestsSystem = Chest(canvas);
            return gui;
        }

        /// <summary>A screen-wide backdrop behind a panel that reports taps on it.</summary>
        static TouchPanelEvent Backdrop(Transform parent, float y)
        {
            // The backdrop is sized to the screen at the moment this code runs.
            var backdrop = Build.Image("Backdrop", parent, 0f, y, Screen.width, Screen.height, new Color(0f, 0f, 0f, 0.6f)).gameObject.AddComponent<TouchPanelEvent>();
            // Starts invisible and lets taps through; callers that need it to catch taps switch
            // blocksRaycasts back on.
            backdrop.GetComponent<CanvasGroup>().alpha = 0f;
            backdrop.GetComponent<CanvasGroup>().blocksRaycasts = false;
            return backdrop;
        }

        /// <summary>The info panel that slides up from below: planet, satellite or belt, with Play (Attack) and Continue,
        /// and a row of the planets reached so far.</summary>
        static BotMidPanel BotPanel(Transform canvas)
        {
            // The root sits 580 below centre, under the map.
            RectTransform root = Build.Rect("BotMidPanel", canvas, 0f, -580f, Screen.width, 300f);
            var panel = root.gameObject.AddComponent<BotMidPanel>();
            GameObject info = Build.Rect("Info", root, 0f, 0f, Screen.width, 300f).gameObject;
            // The backdrop is lifted 690 above the info panel so it covers the screen above it.
            panel.panelDisabler = Backdrop(info.transform, 690f);
            // Here the backdrop catches taps even while its alpha is still 0.
            panel.panelDisabler.GetComponent<CanvasGroup>().blocksRaycasts = true;
            panel.infoPanelAnimator = info.AddComponent<Animator>();
            AnimationClip show = Build.Clip("ShowTrigg", 0.5f);
            show.SetCurve("", typeof(Transform), "localScale.y", AnimationCurve.Linear(0f, 0f, 0.5f, 1f));   // unfolds from the flat panel
            // Three states: Idle for 1 s, ShowTrigg and HideTrigg for 0.5 s each.
            panel.infoPanelAnimator.runtimeAnimatorController = new RuntimeAnimatorController(Build.Clip("Idle", 1f), show, Build.Clip("HideTrigg", 0.5f));
            panel.planetImage = Build.Image("PlanetImage", info.transform, -800f, 0f, 200f, 200f, Color.white);
            panel.infoIcon1 = Build.Image("InfoIcon1", info.transform, -620f, 50f, 100f, 100f, Color.white);
            panel.infoIcon2 = Build.Image("InfoIcon2", info.transform, -620f, -70f, 100f, 100f, Color.white);
            panel.voiceVisualObject = Inactive(Build.Image("Voice", info.transform, -800f, 120f, 60f, 60f, Color.white).gameObject);
            Button play = Build.Button("PlayButton", info.transform, 780f, 50f, panel.LoadScene);
            panel.playButtonText = Build.Text("Label", play.transform, 0f, 0f, "");
            panel.continueButton = Build.Button("ContinueButton", info.transform, 780f, -70f, panel.LoadSceneContinuation);
            // One element per system, in table order.
            panel.Set("elementsOnPanel", Systems.Select((s, i) => Element(info.transform, i, panel)).ToArray());
            // The info part starts hidden, and its child backdrop and elements with it.
            info.SetActive(false);
            return panel;
        }

        static BotMidPanel.ElementCountainerOnPanel Element(Transform info, int index, BotMidPanel panel)
        {
            var s = Systems[index];
            // Elements are spaced 180 apart from -360: Jungle -360 through Stone 360. Each button
            // passes its own system's state, e.g. Lava selects 5.
            Button button = Build.Button(s.name + "Element", info, -360f + 180f * index, 0f, () => panel.SelectPlanet(s.state));
            button.GetComponent<RectTransform>().sizeDelta = new Vector2(150f, 80f);
            // Elements start hidden.
            Inactive(button.gameObject);
            return new BotMidPanel.ElementCountainerOnPanel { planetScene = s.scene }
                .Set("elementObject", button.gameObject).Set("elementImage", button.GetComponent<Image>()).Set("toggleElementsSprite", Icon(s.name + "Done"))
                .Set("lightImage", Build.Image("Light", button.transform, 0f, 50f, 150f, 10f, new Color(1f, 1f, 1f, 0f)));
        }

        /// <summary>The window in the middle: the station's travel, the heals and bombs shop, settings, crystal packs,
        /// ship upgrades and a conquered satellite's crystals, one at a time.</summary>
        static TopMidPanel TopPanel(Transform canvas, GUIManager gui, FactoryManager factory)
        {
            RectTransform root = Build.Rect("TopMidPanel", canvas, 0f, 0f, 1200f, 800f);
            // The panel starts at a hundredth of its size.
            root.localScale = Vector3.one * 0.01f;
            var top = root.gameObject.AddComponent<TopMidPanel>();
            top.panelDisabler = Backdrop(root, 0f);
            // A tap on the backdrop hides the panels through the GUI manager.
            top.panelDisabler.gameObject.AddComponent<Button>().onClick.AddListener(gui.HidePanels);
            Transform box = Build.Rect("Container", root, 0f, 0f, 1200f, 800f);
            top.countainerGroup = box.gameObject.AddComponent<CanvasGroup>();

            top.spaceshipLevelCountainer = Container("SpaceshipLevel", box);
            top.fillAmountSpaceship = Build.Text("Amount", top.spaceshipLevelCountainer.transform, 0f, 120f, "");
            top.fillAmountShipSlider = Build.Rect("Fill", top.spaceshipLevelCountainer.transform, 0f, 0f, 600f, 40f).gameObject.AddComponent<Slider>();
            // The fly button opens the next level.
            Build.Button("FlyButton", top.spaceshipLevelCountainer.transform, 0f, -150f, top.OpenNewLevel);

            top.shopBonusesCountainer = Container("Shop", box);
            // The id given to each row must equal its place in itemsShop: Heals is 0 (price 10, y
            // 150) and Bombs is 1 (price 20, y 30).
            top.itemsShop = new[] { ShopItem(top, "Heals", 0, 150f, 10), ShopItem(top, "Bombs", 1, 30f, 20) };
            top.priceText = Build.Text("Price", top.shopBonusesCountainer.transform, -200f, -120f, "0");
            top.crystalTotalShopText = Build.Text("Crystals", top.shopBonusesCountainer.transform, 200f, -120f, "");
            top.acceptButton = Build.Button("BuyButton", top.shopBonusesCountainer.transform, 0f, -260f, top.AcceptBuyInShop);

            top.settingsPanel = Container("Settings", box);
            top.settingsPanel.AddComponent<SettingsPanelUI>();
            // Three audio toggles spaced 200 apart: Sounds -200, Music 0, Vibro 200.
            foreach (var (toggle, i) in new[] { AudioToggle.Toggles.Sounds, AudioToggle.Toggles.Music, AudioToggle.Toggles.Vibro }.Select((t, i) => (t, i)))
            {
                GameObject go = Build.Image(toggle + "Toggle", top.settingsPanel.transform, -200f + 200f * i, 0f, 100f, 100f, Color.white).gameObject;
                go.AddComponent<Toggle>();
                go.AddComponent<AudioToggle>().ToggleType = toggle;
                go.AddComponent<ButtonClickSound>();
            }

            top.crystalsShopCountainer = Container("CrystalShop", box);
            foreach (var (amount, i) in new[] { 100, 500, 1000 }.Select((a, i) => (a, i)))
                Build.Button("Pack" + amount, top.crystalsShopCountainer.transform, -300f + 300f * i, 100f, () => top.BuyCrystalPack(amount))
                    .onClick.AddListener(() => BillingManager.Purchase((BillingManager.Products)i));   // the store's purchase request
            Build.Button("RewardButton", top.crystalsShopCountainer.transform, 0f, -150f, gui.ShowReward);   // the rewarded ad's crystals

            // The upgrade and satellite panels are built last and go into the same container as
            // the other windows.
            top.Set("spaceshipUpgradePanel", Upgrades(box, factory)).Set("satelateCrystalsUI", SatelliteCrystals(box));
            return top;
        }

        /// <summary>
        /// Every window has the same 1200 by 800 size, fills the container and starts hidden.
        /// </summary>
        static GameObject Container(string name, Transform box) => Inactive(Build.Rect(name, box, 0f, 0f, 1200f, 800f).gameObject);

        static TopMidPanel.ShopElement ShopItem(TopMidPanel top, string name, int id, float y, int price)
        {
            Transform row = Build.Rect(name, top.shopBonusesCountainer.transform, 0f, y, 1000f, 100f);
            // Only the minus button is stored in the shop element; the plus button is wired here
            // and otherwise left alone.
            Build.Button("Plus", row, 320f, 0f, () => top.IncreaseAmountItem(id));
            return new TopMidPanel.ShopElement
            {
                price = price,
                currAmountText = Build.Text("Amount", row, 0f, 0f, "0"),
                decreaceButton = Build.Button("Minus", row, -320f, 0f, () => top.DecreaseAmountItem(id)),
            };
        }

        static SpaceshipUpgradePanel Upgrades(Transform box, FactoryManager factory)
        {
            GameObject go = Container("SpaceshipUpgrade", box);
            var panel = go.AddComponent<SpaceshipUpgradePanel>();
            // The buttons are bound to the panel's methods before the panel's fields are filled.
            Button fire = Build.Button("FireButton", go.transform, 380f, 120f, panel.UpgradeWeapon);
            Button rockets = Build.Button("RocketsButton", go.transform, 380f, -120f, panel.UpgradeRockets);
            panel.Set("factoryManager", factory).Set("weaponUpgradeButton", fire).Set("rocketUpgradeButton", rockets)
                .Set("parentBulletsUpgrade", Pips("FireGrade", go.transform, 120f)).Set("parentRocketsUpgrade", Pips("RocketsGrade", go.transform, -120f))
                .Set("priceUpgradeBullets", Build.Text("Price", fire.transform, 0f, 0f, "")).Set("priceUpgradeRockets", Build.Text("Price", rockets.transform, 0f, 0f, ""))
                .Set("priceByLevelAttack", new[] { 50, 100, 200, 400 }).Set("priceByLevelRockets", new[] { 40, 80, 160, 320 });
            return panel;
        }

        static Transform Pips(string name, Transform parent, float y)
        {
            Transform pips = Build.Rect(name, parent, -200f, y, 500f, 60f);
            // Five pips spaced 100 apart, from -200 to 200 inside the row.
            for (int i = 0; i < 5; i++) Build.Image("Pip" + (i + 1), pips, -200f + 100f * i, 0f, 60f, 60f, new Color(0.3f, 0.9f, 1f));
            return pips;
        }

        static SatelateCrystalsUI SatelliteCrystals(Transform box)
        {
            GameObject go = Container("SatelliteCrystals", box);
            var ui = go.AddComponent<SatelateCrystalsUI>();
            ui.Set("grabCrystalsButton", Build.Button("GrabButton", go.transform, 0f, -150f, ui.AddToTotal))
                .Set("availableCrystal", Build.Text("Available", go.transform, 0f, 150f, ""))
                .Set("crystalTimer", Build.Text("Timer", go.transform, 0f, 60f, ""))
                .Set("crystalProgresSlider", Build.Rect("Progress", go.transform, 0f, -20f, 600f, 40f).gameObject.AddComponent<Slider>());
            // This button is wired but not stored in the UI.
            Build.Button("AttackAgainButton", go.transform, 0f, -280f, ui.RestartSatelate);
            return ui;
        }

        // ---- chests ----

        static void DailyChest(Transform canvas)
        {
            // Built with no action because ChestDaily does not exist yet; its OpenChest is added
            // once the component is on the button.
            Button button = Build.Button("DailyChest", canvas, -760f, -480f, null);
            var daily = button.gameObject.AddComponent<ChestDaily>();
            button.onClick.AddListener(daily.OpenChest);
            daily.Set("timerField", Build.Text("Timer", button.transform, 0f, 60f, "")).Set("chestButton", button)
                .Set("animator", button.gameObject.AddComponent<Animator>());
        }

        /// <summary>The chest screen: the chest (a tap opens it, reveals the loot, closes it), the loot slots that fly out
        /// of it, and the rewarded boost of the loot (its ad belongs to the ads).</summary>
        static ChestsSystem Chest(Transform canvas)
        {
            // The chest screen is a full-screen overlay at 0.8 alpha.
            GameObject go = Build.Image("Chest", canvas, 0f, 0f, Screen.width, Screen.height, new Color(0f, 0f, 0f, 0.8f)).gameObject;
            var chest = go.AddComponent<ChestsSystem>();
            Image grade = Build.Image("ChestImage", go.transform, 0f, -150f, 300f, 300f, Color.white);
            chest.lootSprites = new[] { LootSprite(LootType.Crystals), LootSprite(LootType.Heals), LootSprite(LootType.Grenades) };
            var rewardedBack = Build.Image("RewardedBack", go.transform, 0f, 0f, Screen.width, Screen.height, Color.black).gameObject.AddComponent<CanvasGroup>();
            // The rewarded backdrop starts invisible and lets taps through.
            rewardedBack.alpha = 0f;
            rewardedBack.blocksRaycasts = false;
            RectTransform boost = Build.Button("BoostButton", go.transform, Screen.width * 0.75f, -400f, null).GetComponent<RectTransform>();
            RectTransform rewarded = Build.Rect("Rewarded", go.transform, Screen.width * 0.56f, -400f, 600f, 200f);
            chest.Set("chestAnimator", go.AddComponent<Animator>()).Set("lootChests", LootChests())
                .Set("gradeIndicatorsImage", new[] { grade }).Set("gradeIndicatorsParticle", new[] { Particles("GradeGlow", grade.transform) })
                .Set("openChestClips", new[] { Clip("chest_open_1"), Clip("chest_open_2") })
                .Set("lootInChestUI", Enumerable.Range(1, 4).Select(i => Loot(go.transform, i)).ToArray())
                .Set("backgroundChestClip", Clip("chest_background")).Set("pickUpLootClip", Clip("loot_pick_up")).Set("openLootClip", Clip("loot_open"))
                .Set("defaultLootIcon", Icon("LootDefault"))
                .Set("rewardedBoostButton", boost).Set("rewardedButtonsCountainer", rewarded)
                .Set("rewardedCloseGroup", rewardedBack)
                .Set("rewardedDoneClip", Clip("rewarded_done")).Set("internetMissing", Clip("internet_missing"))
                .Set("rewardefAceptButton", Build.Button("WatchButton", rewarded, 0f, 0f, chest.OnUseRewardedBoost));
            // The whole chest screen starts hidden.
            go.SetActive(false);
            return chest;
        }

        /// <summary>
        /// Three grades, each with a larger item count (2, 3, 4) and higher amounts. Crystal chance
        /// is 6 against 2 for heals and 2 for grenades in every grade, and the crystal range grows
        /// from 5..15 to 20..50.
        /// </summary>
        static ChestsSystem.LootChestParameters[] LootChests() => new[]
        {
            LootChest(ChestType.Basic, 2, new Color(0.6f, 0.6f, 0.6f), LootEntry(LootType.Crystals, 6, 5, 15), LootEntry(LootType.Heals, 2, 1, 1), LootEntry(LootType.Grenades, 2, 1, 1)),
            LootChest(ChestType.Rare, 3, new Color(0.3f, 0.5f, 1f), LootEntry(LootType.Crystals, 6, 10, 30), LootEntry(LootType.Heals, 2, 1, 2), LootEntry(LootType.Grenades, 2, 1, 2)),
            LootChest(ChestType.Heroic, 4, new Color(0.8f, 0.3f, 1f), LootEntry(LootType.Crystals, 6, 20, 50), LootEntry(LootType.Heals, 2, 1, 3), LootEntry(LootType.Grenades, 2, 1, 3)),
        };

        static ChestsSystem.LootChestParameters LootChest(ChestType type, int items, Color color, params ChestsSystem.LootParameters[] loot) =>
            new ChestsSystem.LootChestParameters { type = type, itemsAmount = items, color = color, lootInChest = loot, getChestClip = Clip("chest_" + type) };

        /// <summary>
        /// Maps the arguments in order onto chance, minAmount and maxAmount.
        /// </summary>
        static ChestsSystem.LootParameters LootEntry(LootType type, int chance, int min, int max) =>
            new ChestsSystem.LootParameters { type = type, chance = chance, minAmount = min, maxAmount = max };

        static ChestsSystem.LootSprites LootSprite(LootType type) => new ChestsSystem.LootSprites { type = type, sprite = Icon("Loot" + type) };

        /// <summary>A loot slot; its "Open" animation shows what it holds (the animation event OnOpenAnimation).</summary>
        static LootInChestUI Loot(Transform chest, int number)
        {
            // Slots are spaced 300 apart: slot 1 at -450, slot 2 at -150, slot 3 at 150, slot 4 at
            // 450.
            GameObject go = Build.Rect("Loot" + number, chest, -450f + 300f * (number - 1), 200f, 250f, 250f).gameObject;
            // The event fires at 0.25 s, halfway through the 0.5 s Open clip.
            go.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController(Build.Clip("Idle", 1f), Build.Clip("Open", 0.5f, (0.25f, "OnOpenAnimation", null)));
            var loot = go.AddComponent<LootInChestUI>();
            Image background = Build.Image("Background", go.transform, 0f, 0f, 250f, 250f, Color.white);
            RectTransform box = Build.Rect("Container", go.transform, 0f, 0f, 250f, 250f);
            loot.Set("countainerTran", box).Set("lootIcon", Build.Image("Icon", box, 0f, 30f, 120f, 120f, Color.white))
                .Set("lootAmount", Build.Text("Amount", box, 0f, -80f, " ")).Set("bonusAmount", Build.Text("Bonus", box, 0f, -120f, " "))
                .Set("backgroundImage", background).Set("backgroundGroup", background.gameObject.AddComponent<CanvasGroup>())
                .Set("rewardedBoostParticle", Particles("BoostGlow", go.transform));
            // Slots start hidden.
            go.SetActive(false);
            return loot;
        }

        // ---- the results table ----

        /// <summary>The table that counts a level's results and puts them up on the map.</summary>
        public static void ResultsTable() =>
            Build.Object("TableOfResults").AddComponent<TableOfResults>().Set("tableOfResultsCanvasPrefab", ResultsCanvas());

        static GameObject ResultsCanvas()
        {
            // The canvas is built as a prefab and handed to the table rather than placed in the
            // scene.
            GameObject prefab = EngineHost.Prefab("TableOfResultsCanvas");
            AnimationClip skip = Build.Clip("Skip", 0.3f), hide = Build.Clip("Hide", 1f);
            // Skip and Hide loop, while Show does not.
            skip.isLooping = hide.isLooping = true;
            // SetReadyFillTable fires at 2 s, the end of the 2 s Show clip.
            prefab.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController(Build.Clip("Show", 2f, (2f, "SetReadyFillTable", null)), skip, hide);
            var table = prefab.AddComponent<TableOfResultsCanvas>();
            table.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.8f);
            table.Set("victoryParticle", Particles("Victory", prefab.transform)).Set("victoryLightning", Particles("Lightning", prefab.transform))
                .Set("soundOnVictory", Clip("results_victory")).Set("soundLightnings", Clip("results_lightnings"))
                .Set("headText", Build.Text("Head", prefab.transform, 0f, 400f, ""));
            string[] rows = { "Time", "Kills", "Crystal", "Weapon", "FriendDog" };
            for (int i = 0; i < rows.Length; i++)
            {
                // Rows are spaced 120 apart from 250 down: 250, 130, 10, -110, -230.
                var row = Build.Rect(rows[i], prefab.transform, 0f, 250f - 120f * i, 600f, 100f).gameObject.AddComponent<TableOfResultsElement>();
                // Each row's key is its own name, e.g. "Kills".
                row.keyName = rows[i];
                row.Set("icon", Build.Image("Icon", row.transform, -220f, 0f, 80f, 80f, Color.white)).Set("textAmount", Build.Text("Amount", row.transform, 100f, 0f, ""));
                // Every row starts hidden.
                row.gameObject.SetActive(false);
            }
            return prefab;
        }

        // ---- placeholders ----

        static Sprite Icon(string name) =>
            Sprite.Create(new Texture2D(100, 100) { name = name }, new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f));

        /// <summary>
        /// 44100 samples of mono audio at 44100 Hz, so each clip lasts one second.
        /// </summary>
        static AudioClip Clip(string name) => AudioClip.Create(name, 44100, 1, 44100, false);

        static ParticleSystem Particles(string name, Transform parent)
        {
            var particles = Build.Object(name, parent).AddComponent<ParticleSystem>();
            // The particles do not start on their own; they wait until code plays them.
            particles.playOnAwake = false;
            return particles;
        }

        /// <summary>
        /// Returns the same object, so a call can deactivate and assign in one expression.
        /// </summary>
        static GameObject Inactive(GameObject go)
        {
            go.SetActive(false);
            return go;
        }
    }
}
