// The space map (SpaceMapNew), built by the player's builder: progress, wallet, travel, panels, mining, shop, upgrades,
// packs, camera, chests, the results table and the back key, through the game's own code.
using System;
using System.Collections.Generic;
using System.Linq;
using FenveFen;
using GamePlayer;
using Platformer;
using Platformer.UI;
using SpaceMap;
using SpaceMap.Chests;
using Stores;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class SpaceMapTests : NoErrorsLogged
    {

        /// <summary>The map on saves made by the action (a first start otherwise), past its first second.</summary>
        static void Map(Action saves = null)
        {
            Fixture.Load("InitScene");
            SaveManager.SetCurrentAttackObject(string.Empty);
            saves?.Invoke();
            SaveManager.SaveData();
            Fixture.Restart("SpaceMapNew");
            EngineHost.Run(1.5f);
        }

        /// <summary>
        /// GameManager.Instance is read on every use, so after a Map or Fixture.Restart these
        /// helpers reach the newly built scene rather than one captured earlier.
        /// </summary>
        static GameManager Game => GameManager.Instance;
        static MapManager Systems => GameManager.Instance.MapManager;
        /// <summary>
        /// A missing object fails the test with its path at the lookup, rather than as a null
        /// reference at some later line.
        /// </summary>
        static GameObject Find(string path) => EngineHost.FindPath(path) ?? throw new Xunit.Sdk.XunitException("no object at " + path);
        static T Find<T>(string path) => Find(path).GetComponent<T>();
        static string Label(string path) => Find<Text>(path).text;
        static bool Active(string path) => Find(path).activeInHierarchy;
        static float CameraX => Camera.main.transform.position.x;
        /// <summary>
        /// Levels are counted from 1 and StopPositions from 0, so StopOf(6) reads StopPositions[5],
        /// the same index as SpaceMapScene.LevelX[5] in the checks below.
        /// </summary>
        static Vector2 StopOf(int level) => Systems.Station.StopPositions[level - 1].position;

        static void Click(string path, float wait = 1.2f)
        {
            // The wait after the click, 1.2 s by default, lets the panel animations finish before
            // the next assertion reads them.
            EngineHost.Click(Find(path));
            EngineHost.Run(wait);
        }

        static void Tap(float x, float y, float wait = 1f)
        {
            // The press and the release are one frame apart with no move between them, so the map
            // reads a tap and not a drag.
            EngineHost.Touch(x, y);
            EngineHost.Frame();
            EngineHost.Release();
            EngineHost.Run(wait);
        }

        /// <summary>Registers an empty scene, so that a switch to it can be seen (its own builder is someone else's).</summary>
        static void Empty(Scenes scene) => EngineHost.RegisterScene(scene.ToString(), () => { }, (int)scene);

        /// <summary>
        /// The active scene's name is parsed back into the Scenes enum; a name outside the enum
        /// makes Enum.Parse throw.
        /// </summary>
        static Scenes ActiveScene => (Scenes)Enum.Parse(typeof(Scenes), SceneManager.GetActiveScene().name);

        // ---- the map opens at the saved level ----

        [Fact]
        public void TheMapOpensAtTheSavedLevel()
        {
            // At WaterPlanet the first four systems are active and the fifth is not, the first
            // three lines are full at 20 cells and the fourth is empty.
            Map(() => SaveManager.SetCurrentLevel((int)ProgresStates.WaterPlanet));

            Assert.Equal(ProgresStates.WaterPlanet, Game.State);
            Assert.Equal(new[] { true, true, true, true, false }, Systems.AllSystemObjects.Select(s => s.IsActive));
            Assert.Equal(new[] { 20, 20, 20, 0 }, Systems.AllSystemObjects.Take(4).Select(s => s.progress.filledCells));
            Assert.True(Active("IceSystem/LightArea") && !Find("StoneSystem/LightArea").activeSelf);
            Assert.False(Systems.AllAsteroidsBelt[0].gameObject.activeSelf);   // passed: hidden
            Assert.False(Systems.AllAsteroidsBelt[1].IsOpen);
            // The station is parked on stop 6 and the camera sits at LevelX[5], both index 5 from
            // zero.
            Assert.Equal(StopOf(6), (Vector2)Systems.Station.transform.position);
            Assert.Equal(SpaceMapScene.LevelX[5], CameraX);
            Assert.True(Find("WaterElement").activeSelf && !Find("StoneElement").activeSelf);
            Assert.True(Active("JunglePlanet/Indicators") && !Find("StonePlanet/Indicators").activeSelf);
        }

        [Fact]
        public void AfterABeltTheStationFliesFromItsStopToTheNextAndTheLineFillsToIt()
        {
            Map(() => SaveManager.SetCurrentLevel((int)ProgresStates.Asteroid_1_finish));

            // The second line is one cell short of its 20, because the station is still on its way
            // from stop 3 to stop 4.
            Assert.Equal(19, Systems.AllSystemObjects[1].progress.filledCells);
            Assert.False(Systems.AllAsteroidsBelt[0].gameObject.activeSelf);
            Vector2 at = Systems.Station.transform.position;
            Assert.True(at.x > StopOf(3).x && at.x < StopOf(4).x, "the station flies on from the belt's stop");
            // The wait is the distance between the two stops times 0.7 s, so a station that flies
            // at least 1/0.7 units per second has arrived when it ends.
            EngineHost.Run(Vector2.Distance(StopOf(3), StopOf(4)) * 0.7f);
            Assert.Equal(StopOf(4), (Vector2)Systems.Station.transform.position);
        }

        [Fact]
        public void BackFromALevelTheCameraLooksAtTheAttackedObject()
        {
            Fixture.Load("InitScene");
            SaveManager.SetCurrentLevel((int)ProgresStates.WaterPlanet);
            SaveManager.SaveData();
            // The attack object is set after SaveData and just before the restart; the camera then
            // opens at LevelX[1] instead of the saved level's LevelX[5], while the station keeps
            // stop 6.
            SaveManager.SetCurrentAttackObject("SATELITE3");
            Fixture.Restart("SpaceMapNew");
            EngineHost.Run(0.5f);
            Assert.Equal(SpaceMapScene.LevelX[1], CameraX);
            Assert.Equal(StopOf(6), (Vector2)Systems.Station.transform.position);
        }

        // ---- the crystal wallet ----

        [Fact]
        public void AddedCrystalsAreSavedCountedUpAndShowTheTravelArrow()
        {
            Map(() => SaveManager.SetTotalCrystals(0));
            // With no crystals the label is empty, not "0".
            Assert.Equal("", Label("TotalCrystals"));
            Assert.False(Systems.Station.arrowAnimation.activeSelf);

            Game.FactoryManager.AddCrystalAmount(60);
            Assert.Equal(60, SaveManager.GetTotalCrystals());
            var shown = new HashSet<string>();
            // Every value the label takes over 300 frames is collected, and one strictly between 0
            // and 60 proves the number counts up rather than jumping to 60.
            for (int frame = 0; frame < 5 * 60; frame++) { EngineHost.Frame(); shown.Add(Label("TotalCrystals")); }
            Assert.Contains(shown, s => int.TryParse(s, out int n) && n > 0 && n < 60);
            Assert.Equal("60", Label("TotalCrystals"));
            Assert.True(Systems.Station.arrowAnimation.activeSelf, "50 crystals take the station to Ice");

            // A negative amount spends. The 40 that remain are under the 50 for the next trip, so
            // the arrow goes.
            Game.FactoryManager.AddCrystalAmount(-20);
            EngineHost.Run(4.5f);
            Assert.Equal("40", Label("TotalCrystals"));
            Assert.False(Systems.Station.arrowAnimation.activeSelf);

            // The restart shows 40 without any SaveData here, so AddCrystalAmount saved the wallet
            // by itself.
            Fixture.Restart("SpaceMapNew");
            EngineHost.Run(4.5f);
            Assert.Equal("40", Label("TotalCrystals"));
        }

        // ---- travel to the next planet ----

        [Fact]
        public void TravelPaysAdvancesAndMovesTheStationAndCamera()
        {
            Map(() => SaveManager.SetTotalCrystals(70));
            Click("Map/Station");
            Assert.True(Active("SpaceshipLevel"));
            // The label reads owned over cost: 70 crystals against the first trip's 50.
            Assert.Equal("70/50", Label("SpaceshipLevel/Amount"));

            // Only 0.2 s pass, so the state and the wallet (70 − 50 = 20) change at the click,
            // before the flight ends.
            Click("FlyButton", 0.2f);
            Assert.Equal(ProgresStates.IcePlanet, Game.State);
            Assert.Equal(20, SaveManager.GetTotalCrystals());
            Assert.True(Systems.AllSystemObjects[1].IsActive);
            // The flight bound between stops 1 and 2 plus 3 s, so that the camera also settles on
            // LevelX[1].
            EngineHost.Run(Vector2.Distance(StopOf(1), StopOf(2)) * 0.7f + 3f);
            Assert.Equal(StopOf(2), (Vector2)Systems.Station.transform.position);
            Assert.Equal(SpaceMapScene.LevelX[1], CameraX);
            Assert.Equal(20, Systems.AllSystemObjects[0].progress.filledCells);

            // No Run after the restart: the state is read from the save at once.
            Fixture.Restart("SpaceMapNew");
            Assert.Equal(ProgresStates.IcePlanet, Game.State);
        }

        [Fact]
        public void FromIceTheTravelCostsHalfOpensTheBeltWithItsPanelAndTheLineStaysFilledToIt()
        {
            Map(() => { SaveManager.SetCurrentLevel((int)ProgresStates.IcePlanet); SaveManager.SetTotalCrystals(80); });
            Click("Map/Station");
            Click("FlyButton");
            Assert.Equal(ProgresStates.Asteroid_1_start, Game.State);
            Assert.Equal(5, SaveManager.GetTotalCrystals());   // crystalsToNext[1] = 150, halved
            Assert.True(Systems.AllAsteroidsBelt[0].IsOpen && Systems.AllAsteroidsBelt[0].IsIndicate);
            Assert.True(Active("BotMidPanel/Info"));
            Assert.Equal("Attack", Label("PlayButton/Label"));
            Assert.Equal(12, Systems.AllSystemObjects[1].progress.filledCells);
            EngineHost.Run(5f);   // the path's moving light goes on past the filled cells
            var line = Systems.AllSystemObjects[1].progress;
            // Once the light has run on, the first 12 cells must still show the lightlyArrow
            // sprite.
            Assert.All(line.All.Take(12), cell => Assert.Same(line.lightlyArrow, cell.sprite));
        }

        [Fact]
        public void TravelIsRefusedWhenShortAtABeltAndAtTheLastPlanet()
        {
            // A first start is at JunglePlanet; 30 crystals are short of the 50, so nothing is
            // paid and the state stays.
            Map(() => SaveManager.SetTotalCrystals(30));
            Click("Map/Station");
            Click("FlyButton");
            Assert.Equal(ProgresStates.JunglePlanet, Game.State);
            Assert.Equal(30, SaveManager.GetTotalCrystals());
            Assert.True(Active("CrystalShop"), "short of crystals, the crystal shop opens");

            // Map can be called again within one test; each call reloads InitScene and rebuilds
            // the map on the new saves.
            Map(() => { SaveManager.SetCurrentLevel((int)ProgresStates.Asteroid_1_start); SaveManager.SetTotalCrystals(1000); });
            // At a belt, travel is refused even with 1000 crystals; clicking the station shows the
            // belt's panel instead of the travel window.
            Assert.False(Game.IsCanMoveNextPlanet());
            Click("Map/Station");
            Assert.False(Find("SpaceshipLevel").activeSelf);
            Assert.True(Active("BotMidPanel/Info") && Systems.AllAsteroidsBelt[0].IsIndicate, "at a belt the station shows the belt");

            // StonePlanet has no next planet, so the station shows neither the arrow nor the touch
            // sprite, and a click opens no panel.
            Map(() => { SaveManager.SetCurrentLevel((int)ProgresStates.StonePlanet); SaveManager.SetTotalCrystals(1000); });
            Assert.False(Game.IsCanMoveNextPlanet() || Systems.Station.arrowAnimation.activeSelf || Systems.Station.touchSprite.gameObject.activeSelf);
            Click("Map/Station");
            Assert.False(Find("SpaceshipLevel").activeSelf || Find("BotMidPanel/Info").activeSelf);
        }

        // ---- planet, satellite and belt panels ----

        [Fact]
        public void APlanetsPanelAttacksItsLevelWithItsWeaponAndARareChest()
        {
            Map(() => SaveManager.SetCurrentLevel((int)ProgresStates.IcePlanet));
            var ice = Find<Planet>("IcePlanet");
            Click("IcePlanet");
            Assert.True(Active("BotMidPanel/Info"));
            Assert.Same(ice.iconSprite, Find<Image>("PlanetImage").sprite);
            Assert.Equal("Play", Label("PlayButton/Label"));
            Assert.False(Find<Button>("ContinueButton").interactable);
            // Opening a planet's panel moves the camera to that planet's PanelCameraPositionX.
            Assert.Equal(ice.PanelCameraPositionX, CameraX);

            Empty(Scenes.IcePlanet_Start);
            Tap(1740f, 195f, 0.1f);   // Play, on the panel that its ShowTrigg clip has unfolded
            Assert.Equal(Scenes.IcePlanet_Start, ActiveScene);
            // The attack is recorded under "PLANET2", and the results table is handed the weapon,
            // the chest type and the planet's infoIcon1 as the friend.
            Assert.Equal("PLANET2", SaveManager.GetCurrentAttackObject());
            Assert.Equal(AttackType.LaserGun, TableOfResults.Instance.GetUnlockWeapon());
            Assert.Equal(ChestType.Rare, TableOfResults.Instance.GetChestType());
            Assert.Same(ice.infoIcon1, TableOfResults.Instance.GetSavedFriend());
        }

        [Fact]
        public void APlanetWithACheckpointRestartsOrContinuesAndAnOwnedWeaponIsNotOfferedAgain()
        {
            Map(() =>
            {
                SaveManager.SetCurrentLevel((int)ProgresStates.IcePlanet);
                // A saved point on IcePlanet_Turret makes the panel offer Restart and an enabled
                // Continue.
                SaveManager.SetSavedPointOnPlanet(Scenes.IcePlanet_Turret.ToString(), 2);
                SaveManager.UnlockWeapon(AttackType.LaserGun);
            });
            Click("IcePlanet");
            Assert.Equal("Restart", Label("PlayButton/Label"));
            Assert.True(Find<Button>("ContinueButton").interactable);

            Empty(Scenes.IcePlanet_Turret);
            Tap(1740f, 75f, 0.1f);   // Continue, under Play
            // Continue loads the checkpoint's scene, IcePlanet_Turret, not IcePlanet_Start;
            // LaserGun is already unlocked, so the table gets AttackType.None.
            Assert.Equal(Scenes.IcePlanet_Turret, ActiveScene);
            Assert.Equal(AttackType.None, TableOfResults.Instance.GetUnlockWeapon());
        }

        [Fact]
        public void SatellitesAndBeltsAttackInSpaceFlyForABasicChest()
        {
            Map(() => SaveManager.SetCurrentLevel((int)ProgresStates.Asteroid_1_start));
            Click("SATELITE3");
            // A satellite's panel says Attack and hides Continue entirely, where a planet's greys
            // it out.
            Assert.Equal("Attack", Label("PlayButton/Label"));
            Assert.False(Find("ContinueButton").activeSelf);

            Empty(Scenes.SpaceFly);
            Click("PlayButton", 0.1f);
            Assert.Equal(Scenes.SpaceFly, ActiveScene);
            Assert.Equal("SATELITE3", SaveManager.GetCurrentAttackObject());
            Assert.Equal(ChestType.Basic, TableOfResults.Instance.GetChestType());
            Assert.Equal(AttackType.None, TableOfResults.Instance.GetUnlockWeapon());

            // A fresh map for the second half: the belt Asteroids1 lights up and its attack also
            // goes to SpaceFly under its own name.
            Map(() => SaveManager.SetCurrentLevel((int)ProgresStates.Asteroid_1_start));
            Click("Asteroids1");
            Assert.True(Systems.AllAsteroidsBelt[0].IsIndicate);
            Empty(Scenes.SpaceFly);
            Click("PlayButton", 0.1f);
            Assert.Equal(Scenes.SpaceFly, ActiveScene);
            Assert.Equal("Asteroids1", SaveManager.GetCurrentAttackObject());
        }

        [Fact]
        public void ABeltsTimedIndicationLastsEightSecondsLateInTheGame()
        {
            Map(() => SaveManager.SetCurrentLevel((int)ProgresStates.Asteroid_1_start));
            // The map first runs for 8 s. A later Indicate is still on at 7.5 s and off by 8.5 s,
            // which brackets the eight seconds.
            EngineHost.Run(8f);
            var belt = Systems.AllAsteroidsBelt[0];
            belt.Indicate();
            EngineHost.Run(7.5f);
            Assert.True(belt.IsIndicate);
            EngineHost.Run(1f);
            Assert.False(belt.IsIndicate);
        }

        [Fact]
        public void UnopenedPlanetsDoNotAnswerATap()
        {
            // On a first start Ice and the first belt are not open, so neither click opens the
            // info panel.
            Map();
            Click("IcePlanet");
            Click("Asteroids1");
            Assert.False(Find("BotMidPanel/Info").activeSelf);
        }

        // ---- satellite mining ----

        [Fact]
        public void AConqueredSatelliteMinesUpToItsCapAndCollectingAddsThem()
        {
            Map(() =>
            {
                SaveManager.SetTotalCrystals(0);
                SaveManager.SetConqueredState("SATELITE1", true);
                // 31 minutes at one crystal each 5 minutes gives 6 (31 / 5, rounded down), and the
                // fill is 6 / 15 = 0.4.
                SaveManager.SetLastMiningDate("SATELITE1", DateTime.Now.AddMinutes(-31));
                SaveManager.SetConqueredState("SATELITE2", true);
                // Three hours would give 36 crystals, more than the cap, so the count stops at
                // MaxValue.
                SaveManager.SetLastMiningDate("SATELITE2", DateTime.Now.AddHours(-3));
            });
            Miner first = Find<Miner>("SATELITE1"), second = Find<Miner>("SATELITE2");
            Assert.Equal(6, first.NumOfCrystals);   // one each 5 minutes
            Assert.Equal(0.4f, Find<Image>("SATELITE1/Indicators/CrystalsMined/Fill").fillAmount, 3);
            Assert.True(Active("SATELITE1/Indicators/CrystalsMined") && !Find("SATELITE1/UnderAttack").activeSelf);
            Assert.Equal(second.MaxValue, second.NumOfCrystals);

            Click("SATELITE1");
            Assert.True(Active("SatelliteCrystals"));
            Assert.Equal("6/15", Label("SatelliteCrystals/Available"));
            // The 4.5 s wait lets the wallet label count up to 6. Grabbing also empties the miner
            // and resets its last mining date to now.
            Click("GrabButton", 4.5f);
            Assert.Equal(6, SaveManager.GetTotalCrystals());
            Assert.Equal("6", Label("TotalCrystals"));
            Assert.Equal(0, first.NumOfCrystals);
            Assert.InRange((DateTime.Now - SaveManager.GetLastMiningDate("SATELITE1")).TotalSeconds, -1, 60);
        }

        [Fact]
        public void ASatelliteMinesItsNextCrystalWhenTheIntervalEnds()
        {
            Map(() =>
            {
                SaveManager.SetConqueredState("SATELITE1", true);
                // 297 s ago, which is 3 s short of the first 5-minute crystal; after 4 s the count
                // is 1 and the fill is 1/15.
                SaveManager.SetLastMiningDate("SATELITE1", DateTime.Now.AddSeconds(-(5 * 60 - 3)));
            });
            var miner = Find<Miner>("SATELITE1");
            Assert.Equal(0, miner.NumOfCrystals);
            EngineHost.Run(4f);
            Assert.Equal(1, miner.NumOfCrystals);
            Assert.Equal(1f / 15f, Find<Image>("SATELITE1/Indicators/CrystalsMined/Fill").fillAmount, 3);
        }

        // ---- the shop ----

        [Fact]
        public void TheShopSellsHealsAndBombsForCrystals()
        {
            Map(() => SaveManager.SetTotalCrystals(100));
            Click("ShopButton");
            // A wait of 0 is enough, since the counters and the price change at the click.
            Click("Heals/Plus", 0f);
            Click("Heals/Plus", 0f);
            Click("Bombs/Plus", 0f);
            // Two heals and one bomb cost 40 together, and the shop shows 100 − 40 = 60 left.
            Assert.Equal("40", Label("Shop/Price"));
            Assert.Equal("60", Label("Shop/Crystals"));
            Click("BuyButton");
            Assert.Equal(2, SaveManager.GetTotalHeals());
            Assert.Equal(1, SaveManager.GetTotalBombshels());
            Assert.Equal(60, SaveManager.GetTotalCrystals());
        }

        [Fact]
        public void TheShopRefusesWhatTheWalletCannotPayAndNeverSellsBelowWhatIsOwned()
        {
            Map(() => { SaveManager.SetTotalCrystals(15); SaveManager.SetTotalHeals(3); });
            Click("ShopButton");
            // The counter starts at the 3 already owned, and Minus is disabled there; clicking it
            // anyway leaves 3 and a price of 0.
            Assert.Equal("3", Label("Heals/Amount"));
            Assert.False(Find<Button>("Heals/Minus").interactable);
            Click("Heals/Minus", 0f);
            Assert.Equal("3", Label("Heals/Amount"));
            Assert.Equal("0", Label("Shop/Price"));

            Click("Bombs/Plus", 0f);
            Click("BuyButton");
            // The bomb costs more than the 15 owned, so the purchase is refused: the crystal shop
            // opens and the wallet, heals and bombs stay as they were.
            Assert.True(Active("CrystalShop"));
            Assert.Equal(15, SaveManager.GetTotalCrystals());
            Assert.Equal(0, SaveManager.GetTotalBombshels());
            Assert.Equal(3, SaveManager.GetTotalHeals());
        }

        // ---- ship upgrades ----

        static bool[] Pips(string grade) => Enumerable.Range(0, 5).Select(i => Find(grade).transform.GetChild(i).gameObject.activeSelf).ToArray();

        [Fact]
        public void ShipUpgradesAreBoughtShownAsPipsAndSaved()
        {
            Map(() => SaveManager.SetTotalCrystals(100));
            Click("UpgradesButton");
            // Grade 0 shows only the middle pip, grade 1 the two next to it, and the price goes
            // from 50 to 100.
            Assert.Equal(new[] { false, false, true, false, false }, Pips("FireGrade"));
            Assert.Equal("50", Label("FireButton/Price"));

            Click("FireButton", 0f);
            Assert.Equal(1, SaveManager.GetCurrShipFireGrade());
            Assert.Equal(50, SaveManager.GetTotalCrystals());
            Assert.Equal(new[] { false, true, false, true, false }, Pips("FireGrade"));
            Assert.Equal("100", Label("FireButton/Price"));
            // The rockets upgrade takes 50 − 10 = 40.
            Click("RocketsButton");
            Assert.Equal(1, SaveManager.GetCurrShipRocketsGrade());
            Assert.Equal(10, SaveManager.GetTotalCrystals());

            // 10 crystals are short of the 100 for fire grade 2, so the grade stays 1.
            Click("FireButton");
            Assert.Equal(1, SaveManager.GetCurrShipFireGrade());
            Assert.True(Active("CrystalShop"), "short of crystals, the crystal shop opens");

            // Both grades come back as 1 after the restart with no SaveData call, so each purchase
            // saved itself.
            Fixture.Restart("SpaceMapNew");
            EngineHost.Run(1.5f);
            Assert.Equal((1, 1), (SaveManager.GetCurrShipFireGrade(), SaveManager.GetCurrShipRocketsGrade()));
        }

        [Fact]
        public void AtTheTopGradeTheUpgradeButtonGoesAndAllPipsShow()
        {
            // Grade 4 is the top one: all five pips show and the fire upgrade button is hidden,
            // while rockets, still at grade 0, keep theirs.
            Map(() => { SaveManager.SetCurrShipFireGrade(4); SaveManager.SetTotalCrystals(1000); });
            Click("UpgradesButton");
            Assert.All(Pips("FireGrade"), Assert.True);
            Assert.False(Find("FireButton").activeSelf);
            Assert.True(Active("RocketsButton"));
        }

        [Fact]
        public void APanelClosedAsItFadesToAnotherStaysClosedAndOpensAgain()
        {
            Map(() => SaveManager.SetTotalCrystals(10));
            Click("Map/Station");
            Click("FlyButton", 0.1f);   // short: the station's panel fades to the crystal shop
            Click("JunglePlanet");   // the planet's panel closes the window
            // Clicking the planet during the fade closes the shop that was fading in.
            Assert.False(Find("CrystalShop").activeSelf);
            Click("CrystalsShopButton");
            Assert.True(Active("CrystalShop"));
            // When reopened, the panel ends at full scale and full alpha, not frozen partway
            // through the earlier fade.
            Assert.Equal(Vector3.one, Find("TopMidPanel").transform.localScale);
            Assert.Equal(1f, Find<CanvasGroup>("TopMidPanel/Container").alpha);
        }

        // ---- crystal packs ----

        [Fact]
        public void ACrystalPackIsGivenOnlyByASucceededPurchaseAndOnlyOnce()
        {
            Map(() => SaveManager.SetTotalCrystals(10));
            Click("CrystalsShopButton");
            Click("Pack500", 0.1f);   // the store answers unpaid at once: nothing is bought, the pack stops listening
            // The purchase that the pack stopped listening to adds nothing, so the wallet stays at
            // 10.
            BillingManager.RaisePurchaseForTest(BillingManager.Products.CrystalPack500, true);
            Assert.Equal(10, SaveManager.GetTotalCrystals());

            Find("Pack500").GetComponentInParent<TopMidPanel>().BuyCrystalPack(500);   // waits on a store that answers paid
            BillingManager.RaisePurchaseForTest(BillingManager.Products.CrystalPack500, true);
            BillingManager.RaisePurchaseForTest(BillingManager.Products.CrystalPack500, true);
            // Two success events for one purchase add 500 only once: 10 + 500 = 510.
            Assert.Equal(510, SaveManager.GetTotalCrystals());
        }

        // ---- the map camera ----

        static void Drag(float fromX, float toX, float y)
        {
            // Presses, then moves in ten even steps over ten frames to the end point before
            // releasing, so the map sees a drag.
            EngineHost.Touch(fromX, y);
            EngineHost.Frame();
            for (int step = 1; step <= 10; step++) { EngineHost.Touch(fromX + (toX - fromX) * step / 10f, y); EngineHost.Frame(); }
            EngineHost.Release();
            EngineHost.Run(0.1f);
        }

        [Fact]
        public void DraggingMovesTheCameraWithinItsLimitsAndATapOnSpaceOpensTheStation()
        {
            Map();
            Drag(960f, 560f, 800f);
            float ortho = Camera.main.orthographicSize;
            // Dragging 400 px to the left moves the camera 400 px to the right, at 2 ×
            // orthographicSize / Screen.height world units per pixel.
            Assert.Equal(400f * ortho / Screen.height * 2f, CameraX, 2);
            Assert.False(Find("SpaceshipLevel").activeSelf, "a drag is no tap");

            // A 1340 px drag to the right would take the camera past its left edge, so it is
            // clamped at x = 0.
            Drag(560f, 1900f, 800f);
            Assert.Equal(0f, CameraX);   // the left limit

            Tap(960f, 800f);
            Assert.True(Active("SpaceshipLevel"));
        }

        [Fact]
        public void TheScreensAspectSetsTheCameraSize()
        {
            try
            {
                // With the 1080 px height that "16:10" at 1728 implies, 1440 is 4:3, which gives a
                // size of 5 × 1.315; the map has no CameraAspectResize component.
                Screen.width = 1440;
                Map();
                Assert.Equal(5f * 1.315f, Camera.main.orthographicSize, 3);
                Assert.Null(Camera.main.GetComponent<CameraAspectResize>());
                Screen.width = 1728;   // 16:10
                Map();
                Assert.Equal(5f * 1.1f, Camera.main.orthographicSize, 3);
            }
            finally { Screen.width = 1920; }
        }

        // ---- chests ----

        static ChestsSystem Chest => GUIManager.Instance.chestsSystem;

        /// <summary>Taps the chest open, reveals its loot and closes it; answers what the slots showed.</summary>
        static (LootType type, int amount)[] OpenTheChest()
        {
            // Waits for the chest to appear. The first click opens it, the second reveals the
            // loot, the third closes it.
            EngineHost.Run(1.3f);
            Click("Chest", 2.1f);
            // Only slots that are active after opening count, so the number of slots is the number
            // of items in the chest.
            var slots = Chest.GetComponentsInChildren<LootInChestUI>().Where(l => l.gameObject.activeSelf).ToArray();
            Click("Chest", 1.5f);
            // Each slot's icon is matched to a lootSprites entry to get its type, and its amount
            // is parsed. A sprite with no entry makes First throw, and a non-numeric amount makes
            // int.Parse throw.
            var shown = slots.Select(l => (Chest.lootSprites.First(s => s.sprite == l.transform.Find("Container/Icon").GetComponent<Image>().sprite).type,
                int.Parse(l.transform.Find("Container/Amount").GetComponent<Text>().text))).ToArray();
            Click("Chest", 1.3f);
            return shown;
        }

        /// <summary>
        /// Any type other than Crystals or Heals reads the bombshells total, which is how Grenades
        /// are counted.
        /// </summary>
        static int Owned(LootType type) => type == LootType.Crystals ? SaveManager.GetTotalCrystals()
            : type == LootType.Heals ? SaveManager.GetTotalHeals() : SaveManager.GetTotalBombshels();

        [Fact]
        public void AChestOpensWithTapsRevealsItsLootAndAddsItToTheSave()
        {
            Map(() => SaveManager.SetTotalCrystals(0));
            Chest.GetAChest(ChestType.Basic);
            // Getting a chest marks it pending and opens the GUI panel; both are cleared once it
            // is closed.
            Assert.True(Chest.isChestAlready && GUIManager.Instance.PanelIsOpen);
            var shown = OpenTheChest();
            Assert.Equal(2, shown.Length);   // a Basic chest holds two items
            foreach (LootType type in new[] { LootType.Crystals, LootType.Heals, LootType.Grenades })
                Assert.Equal(shown.Where(l => l.type == type).Sum(l => l.amount), Owned(type));
            Assert.False(Chest.isChestAlready);
            Assert.False(GUIManager.Instance.PanelIsOpen);
        }

        [Fact]
        public void ChestLootIsDrawnByWeightWithinItsRange()
        {
            // The parameters are built directly, with no scene: weights 3, 1 and 0, with four
            // items in each chest.
            var chest = new ChestsSystem.LootChestParameters
            {
                itemsAmount = 4,
                lootInChest = new[]
                {
                    new ChestsSystem.LootParameters { type = LootType.Crystals, chance = 3, minAmount = 5, maxAmount = 9 },
                    new ChestsSystem.LootParameters { type = LootType.Heals, chance = 1, minAmount = 1, maxAmount = 1 },
                    new ChestsSystem.LootParameters { type = LootType.Grenades, chance = 0, minAmount = 1, maxAmount = 1 },
                },
            };
            // 500 chests of 4 items give 2000 draws; a weight of 3 out of 4 expects 1500 crystal
            // draws, and the range allows ±100.
            var draws = Enumerable.Range(0, 500).SelectMany(_ => chest.GetRandomLootInChest()).ToArray();
            Assert.Equal(2000, draws.Length);
            Assert.InRange(draws.Count(d => d.type == LootType.Crystals), 1400, 1600);   // weight 3 of 4
            // A chance of 0 is never drawn.
            Assert.DoesNotContain(draws, d => d.type == LootType.Grenades);
            var amounts = draws.Where(d => d.type == LootType.Crystals).Select(d => d.GetAmount()).ToArray();
            Assert.True(amounts.Min() == 5 && amounts.Max() == 9, "amounts cover min..max, both included");
        }

        // ---- the daily chest ----

        [Fact]
        public void TheDailyChestIsReadyAfterItsCooldownOpensAndRestartsIt()
        {
            // Three hours is past the cooldown, so the chest is ready: the button is enabled, the
            // animator flag is set and the timer is hidden.
            Map(() => SaveManager.SetDailyChestOpenTime(DateTime.Now.AddHours(-3)));
            Assert.True(Find<Button>("DailyChest").interactable);
            Assert.True(Find<Animator>("DailyChest").GetBool("isReadyForOpen"));
            Assert.False(Find("DailyChest/Timer").activeSelf);

            Click("DailyChest", 0.1f);
            Assert.True(Chest.isChestAlready);
            Assert.False(Find<Button>("DailyChest").interactable);
            Assert.False(Find<Animator>("DailyChest").GetBool("isReadyForOpen"));
            // Opening restarts the cooldown; the timer shows hours and minutes, and "01:59" is
            // under two hours left.
            Assert.Equal("01:59", Label("DailyChest/Timer"));
            Assert.InRange((DateTime.Now - SaveManager.GetDailyChestOpenTime()).TotalSeconds, -1, 60);
            Assert.Equal(4, OpenTheChest().Length);   // a Heroic chest holds four items

            // After the restart the button stays disabled, so the open time was saved.
            Fixture.Restart("SpaceMapNew");
            EngineHost.Run(0.5f);
            Assert.False(Find<Button>("DailyChest").interactable);
        }

        [Fact]
        public void AWaitingDailyChestCountsDownAndAFirstStartStartsTheCooldown()
        {
            // 90 minutes and 1 s ago leaves 29:59 of the two-hour cooldown; the regex allows
            // 29:55–29:59 for the 1.5 s that Map runs.
            Map(() => SaveManager.SetDailyChestOpenTime(DateTime.Now.AddMinutes(-90).AddSeconds(-1)));
            Assert.False(Find<Button>("DailyChest").interactable);
            string before = Label("DailyChest/Timer");
            Assert.Matches("^(29:5[5-9])$", before);   // under an hour left: minutes and seconds
            EngineHost.Run(2f);
            // Substring(3) is the seconds part of "mm:ss", which must drop by exactly 2 after 2 s.
            Assert.Equal(int.Parse(before.Substring(3)) - 2, int.Parse(Label("DailyChest/Timer").Substring(3)));

            // A first start has no saved open time, so the map starts the cooldown now and shows
            // the full "02:00".
            Map();
            Assert.Equal("02:00", Label("DailyChest/Timer"));   // hours and minutes
            Assert.InRange((DateTime.Now - SaveManager.GetDailyChestOpenTime()).TotalSeconds, -1, 60);
        }

        // ---- the results table ----

        /// <summary>Attacks the planet from the map, plays 3.5 s of its (empty) level, ends it and comes back.</summary>
        static TableOfResultsCanvas PlayIceAndReturn(bool victory)
        {
            Map(() => SaveManager.SetCurrentLevel((int)ProgresStates.IcePlanet));
            Empty(Scenes.IcePlanet_Start);
            Click("IcePlanet");
            Click("PlayButton", 3.5f);
            // AddKills and AddCrystallPickUp return the table, so the chain records 4 kills and 7
            // crystals, then shows the result for IcePlanet.
            TableOfResults.Instance.AddKills(4).AddCrystallPickUp(7).ShowTable(ProgresStates.IcePlanet, victory);
            SceneLoader.Instance.SwitchToScene(Scenes.SpaceMapNew);
            // The 5 s on the map let the table appear; FindObjectOfType returns null if it did
            // not.
            EngineHost.Run(5f);
            return Object.FindObjectOfType<TableOfResultsCanvas>();
        }

        /// <summary>
        /// A row's value is the Text on its Amount child, found by name under the table.
        /// </summary>
        static string Row(TableOfResultsCanvas table, string key) => table.transform.Find(key + "/Amount").GetComponent<Text>().text;

        [Fact]
        public void AfterAVictoryTheTableShowsTheLevelAndClosingItGrantsItsChest()
        {
            var table = PlayIceAndReturn(true);
            Assert.True(TableOfResults.Instance.IsResultWidowOpen);
            Assert.Equal("Victory", table.transform.Find("Head").GetComponent<Text>().text);
            // The time row reads "00:03" from the 3.5 s spent in the level.
            Assert.Equal("00:03", Row(table, "Time"));
            Assert.Equal("4", Row(table, "Kills"));
            Assert.Equal("7", Row(table, "Crystal"));
            Assert.True(table.transform.Find("Weapon").gameObject.activeSelf && table.transform.Find("FriendDog").gameObject.activeSelf);
            // A victory unlocks the planet's LaserGun, selects it and flags the weapon choice to
            // be shown.
            Assert.True(SaveManager.IsUnlockWeapon(AttackType.LaserGun));
            Assert.Equal(AttackType.LaserGun, SaveManager.GetCurrWeaponID());
            Assert.True(SaveManager.NeedShowSelectWeapons);

            // Clicking the table closes it and grants the planet's chest; after that chest is
            // opened, the table object is gone.
            EngineHost.Click(table.gameObject);
            Assert.True(Chest.isChestAlready);
            Assert.False(TableOfResults.Instance.IsResultWidowOpen);
            Assert.Equal(3, OpenTheChest().Length);   // the planet's Rare chest holds three items
            EngineHost.Run(1f);
            Assert.Null(Object.FindObjectOfType<TableOfResultsCanvas>());
        }

        [Fact]
        public void AfterADefeatTheTableGivesNothing()
        {
            var table = PlayIceAndReturn(false);
            Assert.Equal("Defeat", table.transform.Find("Head").GetComponent<Text>().text);
            Assert.Equal("4", Row(table, "Kills"));
            // A defeat hides the crystal and weapon rows and unlocks nothing, and clicking the
            // table grants no chest.
            Assert.False(table.transform.Find("Crystal").gameObject.activeSelf || table.transform.Find("Weapon").gameObject.activeSelf);
            Assert.False(SaveManager.IsUnlockWeapon(AttackType.LaserGun));
            EngineHost.Click(table.gameObject);
            Assert.False(Chest.isChestAlready);
        }

        // ---- the back key ----

        [Fact]
        public void TheBackKeyClosesAnOpenChestElseSavesAndGoesToTheMainMenu()
        {
            Map();
            Chest.GetAChest(ChestType.Basic);
            // With a chest pending, Escape only closes the chest and the map stays.
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.Run(1.5f);
            Assert.False(Chest.isChestAlready);
            Assert.Equal(Scenes.SpaceMapNew, ActiveScene);

            SaveManager.SetCurrShipRocketsGrade(3);   // not saved by itself
            // With nothing open, Escape saves and loads MainMenu; the grade set just before
            // survives the restart of InitScene.
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.Run(0.1f);
            Assert.Equal(Scenes.MainMenu, ActiveScene);
            Fixture.Restart("InitScene");
            Assert.Equal(3, SaveManager.GetCurrShipRocketsGrade());
        }
    }
}
