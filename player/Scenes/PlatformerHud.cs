// The platformer's HUD prefab, as LevelCameraInitiate instantiates it (PlatformerUI on a screen canvas): the joysticks,
// the jump and pause buttons, health and boss bars, the screen frames, the loot slots and the weapon list, the pause
// menu, the checkpoint offer, the help icon, the swipe hint and the tap bar. The canvas is 1920 x 1080; (0, 0) is the
// middle of the screen, the screen pixel (960, 540).
using FenveFen;
using Platformer;
using Platformer.Attack;
using Platformer.Stats;
using Platformer.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GamePlayer
{
    public static partial class PlatformerLevels
    {
        static GameObject HudPrefab()
        {
            // Every element below hangs off this object's transform, and siblings added later draw
            // over earlier ones and are hit first by touches, so the order of the Build calls sets
            // the layering: the free area, then the frames, the controls, the helpers and finally
            // the fade with the menus over it.
            GameObject hud = EngineHost.Prefab("MainCanvas");
            hud.AddComponent<Canvas>();
            Transform canvas = hud.transform;
            hud.AddComponent<GraphicRaycaster>();
            // ScreanSmoothUI, HealthBarPlatformer, LootController and BossUIBar are never added in
            // this method but are fetched from hud with GetComponent, so they must already be on
            // it by the time they are used below.
            hud.AddComponent<DontDestroyThis>();
            var ui = hud.AddComponent<PlatformerUI>();
            // The buttons, joysticks and touch panels get no pointer input unless an EventSystem
            // exists, so one is built here as a child of the canvas.
            Build.Object("EventSystem", canvas).AddComponent<EventSystem>();

            // A full-screen panel at alpha 0: invisible, but as the first child it sits under
            // every control and receives the touches that land on none of them.
            ui.Set("freeArea", TouchPanel("FreeArea", canvas, 0f));
            // The four frames each cover the whole 1920 x 1080 canvas in their colour and are
            // added before the panels, so the controls stay drawn over them.
            hud.GetComponent<ScreanSmoothUI>().Set("damageFrame", Frame("DamageFrame", canvas, Color.red)).Set("healFrame", Frame("HealFrame", canvas, Color.green))
                .Set("stunFrame", Frame("StunFrame", canvas, Color.blue)).Set("criticalFrame", Frame("CriticalFrame", canvas, Color.red));

            // the top panel: pause, health, play time, crystals, weapons; over it, the boss bar
            RectTransform top = Build.Rect("TopControls", canvas, 0f, 270f, 1920f, 540f);
            // The size is set after the button is built, which makes both top buttons 120 x 120.
            Build.Button("PauseButton", top, 860f, 200f, ui.PauseGame).GetComponent<RectTransform>().sizeDelta = new Vector2(120f, 120f);
            Build.Button("BossButton", top, 700f, 200f, ui.GoToBoss).GetComponent<RectTransform>().sizeDelta = new Vector2(120f, 120f);
            var health = hud.GetComponent<HealthBarPlatformer>();
            health.indicateAddHealth = Build.Image("HealthAdd", top, -650f, 200f, 400f, 50f, Color.white);
            health.healthBarImage = Build.Image("HealthBar", top, -650f, 200f, 400f, 50f, Color.red);
            health.Set("textAmount", Build.Text("HealthText", top, -650f, 200f, "100%")).Set("lowHealthAudio", Sound("low_health", 1f))
                .Set("breathingAudio", Sound("breathing_hard", 2f));
            // The health popups are anchored at the bar's own position, x -650, but 60 units
            // higher, so the numbers appear just over the bar.
            Popups(health, top, -650f, 260f);
            ui.Set("timeInGame", Build.Text("Time", top, 0f, 220f, "00:00"));
            // The crystal slot is the only one built with inTopPanel true; the heal and bomb slots
            // further down pass false.
            LootInPanelConsumable crystals = Slot<LootCrystalComponent>("CrystalSlot", top, -300f, 200f, true);
            ui.Set("topButtonsControll", top);
            WeaponList(hud.GetComponent<LootController>(), top);
            BossBar(hud.GetComponent<BossUIBar>(), canvas);

            // the bottom panel: the joysticks, jump, heal and bomb
            RectTransform bottom = Build.Rect("BottomControls", canvas, 0f, -270f, 1920f, 540f);
            // The move joystick's base is discarded; only the attack joystick needs its base, for
            // the ammunition ring.
            ui.movementJoystick = Joystick<MovementJoystick>("MoveJoystick", bottom, -650f, out _);
            ui.attackJoystick = Joystick<AttackJoystick>("AttackJoystick", bottom, 650f, out RectTransform attackBase);
            // The 220 x 220 ammunition image sits centred on the 200 x 200 base, so it stands out
            // 10 units on every side.
            ui.attackJoystick.Set("ammunitionImage", Build.Image("Ammunition", attackBase, 0f, 0f, 220f, 220f, Color.yellow));
            Build.Button("JumpButton", bottom, 300f, -170f, ui.CharacterJump).GetComponent<RectTransform>().sizeDelta = new Vector2(160f, 160f);
            LootInPanelConsumable heals = Slot<LootHealComponent>("HealSlot", bottom, 250f, 60f, false);
            // This finds the component because Slot added TLoot to the same object as the slot it
            // returns.
            heals.GetComponent<LootHealComponent>().healPercent = 0.5f;
            // The same heal slot is given to both the health bar and the loot controller's heal
            // drop below.
            health.Set("healLoot", heals);
            LootInPanelConsumable bombs = Slot<LootBombshelAutoTarget>("BombSlot", bottom, 420f, 60f, false);
            var bomb = bombs.GetComponent<LootBombshelAutoTarget>().Set("bombActivate", new[] { Sound("bomb_launch") });
            bomb.bombPrefab = RocketPrefab();
            // A one-bit layer mask: only the enemy layer counts as a target.
            bomb.targetLayer = 1 << EnemyLayer;
            // The raycast mask ORs in the ground layer, so a ray can stop at ground as well as at
            // an enemy.
            bomb.layerForRaycast = (1 << EnemyLayer) | (1 << GroundLayer);
            ui.Set("playerButtonsControll", bottom);
            // Each drop binds a chance and a value range to the slot built above: crystals 0.5
            // with values 3 and 8, heals and bombs 0.2 each with 1 and 0.
            hud.GetComponent<LootController>().Set("lootInGame", new[]
            {
                Drop(LootController.DropType.Crystal, 0.5f, crystals, 3, 8),
                Drop(LootController.DropType.Heal, 0.2f, heals, 1, 0),
                Drop(LootController.DropType.Bombshell, 0.2f, bombs, 1, 0),
            });

            // the helpers over the controls
            RectTransform progress = Build.Rect("ProgressBar", canvas, 0f, 300f, 600f, 60f);
            // The fill image is the full 600 x 60 of the bar, centred on it.
            ui.progressBar = progress.gameObject.AddComponent<ProgressAction>().Set("fillImage", Build.Image("Fill", progress, 0f, 0f, 600f, 60f, Color.green));
            progress.gameObject.SetActive(false);
            GameObject synergy = Build.Image("TouchSynergy", canvas, 0f, 0f, 300f, 300f, Color.white).gameObject;
            // Raycasts are turned off on the two hint images, so touches pass through them to the
            // controls beneath.
            synergy.GetComponent<Image>().raycastTarget = false;
            synergy.SetActive(false);
            ui.Set("touchSynergy", synergy);
            GameObject swipe = Build.Image("SwipeHint", canvas, 0f, 0f, 400f, 400f, Color.white).gameObject;
            swipe.GetComponent<Image>().raycastTarget = false;
            swipe.SetActive(false);
            ui.Set("swipeController", swipe.AddComponent<SwipeController>());

            // the pause menu and the checkpoint offer, over the fade
            TouchPanelEvent fade = TouchPanel("FadePanel", canvas, 0.8f);
            // The fade is built after every control, so while active it covers them with black at
            // alpha 0.8 and takes their touches.
            fade.gameObject.SetActive(false);
            ui.Set("fadePanel", fade);
            // At y 432 with height 500 the menu spans 182 to 682, so its top 142 units lie above
            // the canvas edge at 540.
            RectTransform pause = Build.Rect("PauseMenu", canvas, 0f, 432f, 800f, 500f);
            Build.Button("ReloadButton", pause, 0f, 120f, ui.ReloadPlanet);
            Build.Button("MapButton", pause, 0f, 0f, ui.ReturnToGalaxyMap);
            pause.gameObject.SetActive(false);
            ui.Set("pauseMenuContainer", pause);
            ui.Set("savePointMessage", SavePointPanel(ui, canvas));
            // The cancel button is built with no callback; the UI and the swipe controller each
            // receive the same object instead.
            Button cancel = Build.Button("CancelButton", canvas, 860f, 470f, null);
            cancel.gameObject.SetActive(false);
            ui.Set("cancelButton", cancel);
            // This must come after the swipe hint's SwipeController is added, since it looks that
            // component up.
            swipe.GetComponent<SwipeController>().Set("cancelButton", cancel.gameObject);

            // Hidden with raycasts off until the UI shows it; its own Image is passed on as the
            // icon.
            Image help = Build.Image("HelpMessage", canvas, 0f, 0f, 100f, 100f, Color.white);
            help.raycastTarget = false;
            help.gameObject.SetActive(false);
            ui.helpMessage = help.gameObject.AddComponent<UIHelpMessage>().Set("iconImage", help);
            return hud;
        }

        static TouchPanelEvent TouchPanel(string name, Transform canvas, float alpha)
        {
            // A black image over the whole canvas; alpha sets how dark it is, 0 for the free area
            // and 0.8 for the fade.
            Image image = Build.Image(name, canvas, 0f, 0f, 1920f, 1080f, new Color(0f, 0f, 0f, alpha));
            var panel = image.gameObject.AddComponent<TouchPanelEvent>();
            panel.raycastImage = image;
            // The panel takes whatever CanvasGroup the image object already has; none is added
            // here.
            panel.group = image.GetComponent<CanvasGroup>();
            return panel;
        }

        /// <summary>
        /// A sprite over the full 100 x 100 texture, pivoting on its centre; only the texture's
        /// name differs between icons.
        /// </summary>
        static Sprite Icon(string name) => Sprite.Create(new Texture2D(100, 100) { name = name }, new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f));

        static Image Frame(string name, Transform canvas, Color color) => Build.Image(name, canvas, 0f, 0f, 1920f, 1080f, color);

        /// <summary>The damage numbers of a bar: a pool parent and the popup prefab.</summary>
        static void Popups(PopupTextOnEntity bar, Transform parent, float x, float y)
        {
            // Each call makes its own popup prefab, so the health bar and the boss bar do not
            // share one.
            GameObject popup = EngineHost.Prefab("DamagePopup");
            popup.AddComponent<Text>();
            popup.AddComponent<StatsPopupElement>().maxHeight = 120f;
            // The pool parent is named after the bar's runtime type, so HealthBarPlatformer gives
            // "HealthBarPlatformerPopups".
            bar.Set("textPoolParent", Build.Rect(bar.GetType().Name + "Popups", parent, x, y, 10f, 10f)).Set("textPrefab", popup).Set("spawnYPosition", 0f);
        }

        /// <summary>A consumable's slot: its button uses one, its text shows the count (from 2 up).</summary>
        static LootInPanelConsumable Slot<TLoot>(string name, Transform parent, float x, float y, bool inTopPanel) where TLoot : Component
        {
            Image image = Build.Image(name, parent, x, y, 120f, 120f, Color.white);
            image.sprite = Icon(name + "Icon");
            image.gameObject.AddComponent<Button>();
            // The loot component goes on before the cooldown check, so a PanelCooldown present on
            // the object after this step gets its cooldown image; without one, that step is
            // skipped.
            image.gameObject.AddComponent<TLoot>();
            if (image.GetComponent<PanelCooldown>() is PanelCooldown cooldown)
                cooldown.Set("cooldownImage", Build.Image("Cooldown", image.transform, 0f, 0f, 120f, 120f, Color.white));
            // An existing LootInPanelConsumable on the object is reused, so one is added only when
            // none is there.
            var slot = (image.GetComponent<LootInPanelConsumable>() ?? image.gameObject.AddComponent<LootInPanelConsumable>()).Set("amountText", Build.Text("Amount", image.transform, 40f, -40f, ""))
                .Set("lootImage", image).Set("errorUsageSprite", image.sprite).Set("pickUpSound", Sound(name + "_pick"))
                .Set("useSound", Sound(name + "_use")).Set("lootInTopPanel", inTopPanel);
            // A click on the slot's image goes straight to the slot's own handler.
            image.GetComponent<Button>().onClick.AddListener(slot.OnClickLoot);
            return slot;
        }

        /// <summary>The weapon list: one button a weapon, only the unlocked ones shown while it is open.</summary>
        static void WeaponList(LootController loot, Transform top)
        {
            RectTransform list = Build.Rect("WeaponsPanel", top, -700f, 80f, 600f, 100f);
            // Both spacing values are -100, each cell size being left as GridLayoutGroup sets it.
            list.gameObject.AddComponent<GridLayoutGroup>().spacing = new Vector2(-100f, -100f);
            list.gameObject.AddComponent<PanelListControll>().Set("pickUpSound", Sound("weapon_pick"));
            // The bound is inclusive, so one button is built per AttackType value from 0 through
            // Accelerator; with 0 to 4, that is 5 buttons at x 0 to 400.
            for (int i = 0; i <= (int)AttackType.Accelerator; i++)
            {
                var type = (AttackType)i;
                Image image = Build.Image("Weapon_" + type, list, i * 100f, 0f, 100f, 100f, Color.white);
                image.gameObject.AddComponent<Button>();
                image.gameObject.AddComponent<WeaponLootComponent>().Set("weaponType", type).weaponImage = image;
            }
            // The list is reached only through the loot controller, which gets its
            // PanelListControll.
            loot.Set("weaponsPanel", list.GetComponent<PanelListControll>());
        }

        /// <summary>The boss bar (slid down to the screen's top to show, up off it to hide) and under it, not in it, its
        /// damage numbers: a boss may be hit while its bar is hidden.</summary>
        static void BossBar(BossUIBar bar, Transform canvas)
        {
            // Its centre at y 648 with height 60 puts it at 618 to 678, wholly above the canvas
            // edge at 540.
            RectTransform bossBar = Build.Rect("BossBar", canvas, 0f, 648f, 800f, 60f);
            bar.Set("bossBarTran", bossBar).Set("bossHealthFillImage", Build.Image("Fill", bossBar, 0f, 0f, 800f, 60f, Color.red))
                .Set("bossHealthValue", bossBar.gameObject.AddComponent<Slider>());
            // The numbers sit at y 320, below the screen's top edge at 540.
            Popups(bar, canvas, 0f, 320f);
            // Deactivating the bar hides its fill and slider with it, but not the popups, which
            // are the canvas's children.
            bossBar.gameObject.SetActive(false);
        }

        /// <summary>The checkpoint offer: buy it for crystals or for a rewarded ad, or go on.</summary>
        static PlatformerUI.SavePointMessage SavePointPanel(PlatformerUI ui, Transform canvas)
        {
            // Mirrors the pause menu downwards: centred at y -432, a height of 500 spans -682 to
            // -182.
            RectTransform panel = Build.Rect("SavePointPanel", canvas, 0f, -432f, 900f, 500f);
            Build.Button("CloseButton", panel, 380f, 200f, ui.CloseSavePointMessage);
            var message = new PlatformerUI.SavePointMessage().Set("countainer", panel)
                .Set("buyForCrystalsButton", Build.Button("BuyForCrystals", panel, -200f, 0f, ui.BuySavePointByCrystalls))
                .Set("buyForBannerButton", Build.Button("BuyForAd", panel, 200f, 0f, ui.BuySavePointByAd))
                .Set("crystalsPriceText", Build.Text("Price", panel, -200f, 80f, "")).Set("notEnoughCrystalsSound", Sound("not_enough"))
                .Set("internetIsMissingSound", Sound("no_internet")).Set("errorMessageSprite", Icon("ErrorIcon"));
            // The loading text starts hidden; only its Text component is handed on.
            GameObject loading = Build.Text("Loading", panel, 200f, -80f, "").gameObject;
            loading.SetActive(false);
            message.Set("loadingBannerText", loading.GetComponent<Text>());
            panel.gameObject.SetActive(false);
            return message;
        }

        static LootController.DropInGame Drop(LootController.DropType type, float chance, LootInPanelConsumable slot, int value, int endValue)
        {
            GameObject prefab = EngineHost.Prefab("Drop_" + type);
            // A trigger collider, so the drop reports overlaps without blocking bodies physically.
            prefab.AddComponent<BoxCollider2D>().isTrigger = true;
            var package = prefab.AddComponent<DropPackage>();
            package.dropType = type;
            package.value = value;
            package.endValue = endValue;
            package.generalObject = Build.Sprite("Look", prefab.transform, 0f, 0f, 0.6f, 0.6f).transform;
            // The same slot passed in is stored, so a picked drop and its panel button refer to
            // one LootInPanelConsumable.
            return new LootController.DropInGame { type = type, prefab = prefab, chance = chance, lootInPanel = slot };
        }

        /// <summary>The auto-targeted bomb: a rocket that flies to its target and blows up on it or on the ground.</summary>
        static GameObject RocketPrefab()
        {
            GameObject rocket = EngineHost.Prefab("Rocket");
            // A gravity scale of 0.5 makes the rocket fall at half the normal gravity.
            rocket.AddComponent<Rigidbody2D>().gravityScale = 0.5f;
            var trigger = rocket.AddComponent<CircleCollider2D>();
            trigger.isTrigger = true;
            // A 0.3 trigger circle, while radiusInjury below is 2.5.
            trigger.radius = 0.3f;
            var movement = rocket.AddComponent<RocketMovement>().Set("engineParticle", Particle("Engine", rocket.transform, true));
            movement.attackLayer = 1 << EnemyLayer;
            movement.radiusInjury = 2.5f;
            movement.damage = 60f;
            movement.mainRenderer = Build.Sprite("Look", rocket.transform, 0f, 0f, 0.8f, 0.3f);
            movement.explosionParticle = Particle("Explosion", rocket.transform, false);
            movement.explosionSound = Sound("explosion_rocket");
            return rocket;
        }

        /// <summary>A joystick: its touch area, the base in the middle of it and the stick on the base.</summary>
        static T Joystick<T>(string name, Transform bottom, float x, out RectTransform joystickBase) where T : SimpleJoystick
        {
            // The touch area is Color.clear: it draws nothing, yet as an Image it still catches
            // touches over its 500 x 400.
            Image area = Build.Image(name, bottom, x, -130f, 500f, 400f, Color.clear);
            joystickBase = Build.Image("Base", area.transform, 0f, 0f, 200f, 200f, Color.white).rectTransform;
            RectTransform stick = Build.Image("Stick", joystickBase, 0f, 0f, 100f, 100f, Color.white).rectTransform;
            // The joystick component sits on the area, not on the base, and is given both the 200
            // base and the 100 stick centred on it.
            return area.gameObject.AddComponent<T>().Set("baseTransform", joystickBase).Set("stickTransform", stick);
        }
    }
}
