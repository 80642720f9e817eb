/*
 * Drives the space-flight levels through xUnit by loading real scenes and stepping the engine with
 * EngineHost: simulated time, frames, touches and clicks. Each test starts from a fresh scene.
 * Load sets the attack object in SaveManager, loads the SpaceFly scene and seeds Random. Play then
 * also runs the intro, so the attack has just begun. The static helpers reach scene objects by
 * hierarchy path, read the ship's health from its HUD bar, list the active members of an object
 * pool and deal damage directly. Assertions then check scene objects, pool contents,
 * TableOfResults counters and SaveManager values.
 */
using System;
using System.Linq;
using FenveFen;
using GamePlayer;
using Platformer.UI;
using SpaceFly;
using SpaceFly.Enemies;
using SpaceFly.Enemies.Asteroid;
using SpaceFly.Enemies.Bee;
using SpaceFly.Enemies.Turret;
using SpaceFly.GameController;
using SpaceShooter;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Fixture;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Game.Tests
{
    /// <summary>
    /// Every test reads singletons and saved values, so each one loads its own scene before
    /// touching them.
    /// </summary>
    public class SpaceFlyTests
    {
        /// <summary>
        /// These are expression-bodied, so the static instance is read at each use and is never
        /// cached here; a test sees whichever instance its loaded scene has set.
        /// </summary>
        static SpaceFlyController Fly => SpaceFlyController.instance;
        static SpaceShipController Ship => SpaceShipController.Instance;
        /// <summary>The ship's health left, as its bar shows it (the ship has 20).</summary>
        static float Health => Find<Image>("HUD/Health/Fill").fillAmount * 20f;
        /// <summary>
        /// Resolves the path through EngineHost and then takes the component, so a wrong path or a
        /// missing component shows up as a failure at the calling line.
        /// </summary>
        static T Find<T>(string path) => EngineHost.FindPath(path).GetComponent<T>();
        /// <summary>
        /// Tests compare this with nameof of a Scenes member, so the scene names must match those
        /// member names exactly.
        /// </summary>
        static string Scene => SceneManager.GetActiveScene().name;
        /// <summary>
        /// Enumerating a Transform gives only its direct children, in sibling order. Tests rely on
        /// that order, for example bees[0] against bees[7], or kamikadze i against path i % 2. Only
        /// each child's own activeSelf is checked.
        /// </summary>
        static GameObject[] Active(string pool) =>
            EngineHost.FindPath(pool).transform.Cast<Transform>().Select(t => t.gameObject).Where(g => g.activeSelf).ToArray();
        /// <summary>
        /// Damage goes straight to TakeDamage on the object's IWreckBehaviour, with no collision or
        /// projectile involved, so a test controls exactly how much each enemy takes.
        /// </summary>
        static void Hit(GameObject enemy, float damage) => enemy.GetComponent<IWreckBehaviour>().TakeDamage(damage);
        /// <summary>
        /// The position converts to a Vector2, which drops z, so only x and y are compared, with a
        /// 0.01 tolerance. On failure the message shows the actual position.
        /// </summary>
        static void AssertAt(float x, float y, Transform t) => Assert.True(Vector2.Distance(new Vector2(x, y), t.position) < 0.01f, $"at {t.position}");
        /// <summary>
        /// Maps a world point at z 0 to screen pixels through the main camera, because
        /// EngineHost.Touch takes screen coordinates. The implicit Vector2 conversion drops the
        /// depth.
        /// </summary>
        static Vector2 ScreenPoint(float x, float y) => Camera.main.WorldToScreenPoint(new Vector3(x, y, 0f));

        /// <summary>The campaign level on that attack object (chosen on the map), freshly loaded.</summary>
        static void Load(string attackObject)
        {
            Assert.NotNull(Fixture.Saves);   // the test run's save folder first: the game reads its path once
            // Set before the scene loads, since the stage the level plays follows from this value:
            // different attack objects give different colours, damages and opening waves below.
            SaveManager.SetCurrentAttackObject(attackObject);
            Fixture.Load("SpaceFly");
            // The fixed seed is set after the load, so random choices made later, such as which
            // stone or bonus appears, repeat from run to run.
            Random.InitState(7);
        }

        /// <summary>The campaign level played through its long intro: the attack has just started.</summary>
        static void Play(string attackObject)
        {
            Load(attackObject);
            // 6.05 s lands just past the intro's end. The first test shows the ship still disabled
            // at 5.9 s and enabled by 7.2 s.
            EngineHost.Run(6.05f);
        }

        /// <summary>Destroys the waves' enemies on screen (bees, kamikadzes, sharks) as the ship's fire would.</summary>
        static void DestroyWave()
        {
            // Skips asteroids, turrets, the catcher and bombers, so only wave ships are hit. The
            // 100 damage is far above any wave enemy's health seen in these tests, for example a
            // stage-5 shark's 30.
            foreach (var enemy in GameObject.FindGameObjectsWithTag("EnemyShip").Where(e => e.activeSelf && e.GetComponent<AsteroidMain>() == null
                && e.GetComponent<TurretController>() == null && e.name != "Catcher" && !e.name.StartsWith("Bomber")))
                Hit(enemy, 100f);
        }

        // ---- the campaign level ----

        [Fact]
        public void CampaignLevelIntroTypesTheStageNameAndStartsTheAttack()
        {
            // Only Load, not Play, so the intro itself can be watched.
            Load("SATELITE3");
            // At 5.9 s the intro is still running: the ship is disabled and no kamikadze is out.
            EngineHost.Run(5.9f);
            Assert.False(Ship.enabled);
            Assert.Empty(Active("Kamikadzes"));
            Assert.Equal("Planet: Bravo Echo Charli 6.2.5s", Find<Text>("HUD/PlanetName").text);
            // The stage's damages, and the first wave on the stage's first path (kamikadzes, path 2) a second after the start.
            Assert.Equal(new[] { 1, 2, 1, 3 }, new[] { EnemyShellsPoolManager.Instance.GetShellDamage(), EnemyShellsTPoolManager.Instance.GetShellTDamage(),
                EnemyArrowsPoolManager.Instance.GetArrowDamage(), EnemyBombsPoolManager.Instance.GetBombDamage() });
            // 5.9 + 1.3 = 7.2 s from the load, about a second into the attack, when the first
            // kamikadze of the wave has just appeared.
            EngineHost.Run(1.3f);
            Assert.True(Ship.enabled && Find<Transform>("HUD/Health").gameObject.activeSelf);
            Assert.True(Find<Transform>("SpaceShip/FireStream0").gameObject.activeSelf);
            GameObject first = Active("Kamikadzes").First();
            // Its height places it on the stage's first kamikadze path, path 2.
            Assert.InRange(first.transform.position.y, 1.0f, 1.8f);
            // Only a small fraction of the level's time has passed, so the progress bar is just
            // above zero.
            Assert.InRange(Find<Slider>("HUD/ProgressBar").value, 0.01f, 0.05f);
        }

        /// <summary>
        /// Checks two things: each wave starts only on a signal from the wave before it, and the
        /// bomber holds back the rest of the wave list until it is destroyed.
        /// </summary>
        [Fact]
        public void WavesWaitForTheSignalOfTheWaveBeforeAndTheBomberHoldsTheListUntilItDies()
        {
            Play("SATELITE1");
            Fly.levelDuration = 60f;   // it does not end while the bomber falls apart
            EngineHost.Run(3f);
            // Three seconds into the attack, the whole first chunk of six kamikadzes is out.
            GameObject[] kamikadzes = Active("Kamikadzes");
            Assert.Equal(6, kamikadzes.Length);
            // Three of six is half the chunk, which is not enough to send the bees.
            for (int i = 0; i < 3; i++) Hit(kamikadzes[i], 2f);
            EngineHost.Run(0.5f);
            Assert.Empty(Active("Bees"));
            Hit(kamikadzes[3], 2f);   // two thirds of the chunk
            EngineHost.Run(0.1f);
            // The fourth kill reaches 4/6 = 2/3 of the chunk, and one bee of the next wave appears
            // within 0.1 s.
            Assert.Single(Active("Bees"));

            // Wave after wave destroyed, the list comes to the stage's bomber (its eighth wave); nothing else comes while it lives.
            GameObject bomber = EngineHost.FindPath("Bomber1");
            // At most 20 rounds of 4.1 s each, stopping as soon as the bomber shows. If it never
            // comes, the loop runs out and the next assertion fails.
            for (int i = 0; i < 20 && !bomber.activeSelf; i++)
            {
                EngineHost.Run(4f);   // the wave has all come in
                // Hitting every wave ship on screen gives the signal that sends the next wave.
                DestroyWave();
                EngineHost.Run(0.1f);
            }
            Assert.True(bomber.activeSelf && Fly.bomberActivated);
            Slider bossBar = Find<Slider>("HUD/BossHealthBar");
            Assert.True(bossBar.gameObject.activeSelf);
            // The boss bar starts full.
            Assert.Equal(1f, bossBar.value);
            EngineHost.Run(5.6f);   // it comes in, then drops a fan of three bombs every 2.5 s
            // After coming in, the bomber holds at about x = 5.
            Assert.InRange(bomber.transform.position.x, 4.9f, 5.1f);
            // By now at least one fan of three bombs has been dropped.
            Assert.True(Active("EnemyBombs").Length >= 3);
            // While the bomber lives, no bee, kamikadze or shark is active.
            Assert.DoesNotContain(GameObject.FindGameObjectsWithTag("EnemyShip"),
                e => e.activeSelf && (e.name.StartsWith("Bee") || e.name.StartsWith("Kamikadze") || e.name.Contains("Shark")));

            // The ship drops to 15 first, so the later check can show that the bomber's death
            // restores it to the full 20.
            Ship.MakeDamage(5);
            // These counts are taken before the kill so that the assertions below compare
            // differences rather than absolute values.
            int kills = TableOfResults.Instance.GetTotalKills(), pickups = Active("Bonuses").Length;
            Hit(bomber, 10f);
            // 10 damage lowers the bar by at least a fifth but does not destroy the bomber.
            Assert.InRange(bossBar.value, 0f, 0.8f);
            // 60 damage in all brings it down. The bar hides, the ship is healed, the flag clears,
            // one kill is counted and one pickup appears.
            Hit(bomber, 50f);
            Assert.False(bossBar.gameObject.activeSelf);
            Assert.Equal(20f, Health, 3);
            Assert.False(Fly.bomberActivated);
            Assert.Equal(kills + 1, TableOfResults.Instance.GetTotalKills());
            Assert.Equal(pickups + 1, Active("Bonuses").Length);   // a crystal or a bonus where it died
            EngineHost.Run(0.2f);
            Assert.NotEmpty(Active("Kamikadzes"));   // the list goes on: kamikadzes
            // Part0's scale shows the break-up: it changes as the parts fly apart and is back to
            // one once the bomber is put away.
            Transform part = bomber.transform.Find("Model/Part0");
            Assert.NotEqual(Vector3.one, part.localScale);   // its parts fly apart, and 7 s later all is put back
            EngineHost.Run(7f);
            // 0.2 + 7 s after its death, the bomber is inactive again and its parts are restored.
            Assert.False(bomber.activeSelf);
            Assert.Equal(Vector3.one, part.localScale);
        }

        /// <summary>
        /// Covers the timer running out on a satellite level, which goes on to the station-defence
        /// scene and leaves the saved level unchanged.
        /// </summary>
        [Fact]
        public void VictoryOnTheTimerDestroysTheEnemiesAndGoesToTheStationDefence()
        {
            Play("SATELITE1");
            // The SpaceShooter scene is registered with an empty setup, so the level can switch to
            // it and the test only checks the scene name.
            EngineHost.RegisterScene(nameof(Scenes.SpaceShooter), () => { });
            Fly.levelDuration = 6f;   // a short level
            EngineHost.Run(5.5f);
            // A kamikadze active before the end, kept to show that the victory clears it away.
            GameObject kamikadze = Active("Kamikadzes").First();
            Assert.InRange(Find<Slider>("HUD/ProgressBar").value, 0.6f, 0.9f);
            // The level's end shows as the time scale dropping below 1.
            Assert.True(Until(() => Time.timeScale < 1f, 2f), "the level ends when its time is up");
            Assert.Equal(1f, Find<Slider>("HUD/ProgressBar").value);
            Assert.False(kamikadze.activeSelf);
            Assert.False(Ship.isMovementAllowed);
            // The GameController object is switched off at the end, so no more waves are sent.
            Assert.False(EngineHost.FindPath("GameController").activeSelf);
            // The saved level is read before the scene change. It is compared afterwards to show
            // that this path does not advance it.
            int level = SaveManager.GetCurrentLevel();
            Assert.True(Until(() => Scene == nameof(Scenes.SpaceShooter), 1.1f), "to the station defence after a second");
            // After the switch, the time scale is back to normal.
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(level, SaveManager.GetCurrentLevel());
        }

        [Fact]
        public void AsteroidFieldVictorySavesTheLevelAndTheCrystalsAndShowsTheResultsOnTheMap()
        {
            Play("Asteroids1");
            EngineHost.RegisterScene(nameof(Scenes.SpaceMapNew), () => { });
            // A 3 s level, so the victory comes soon after the attack starts.
            Fly.levelDuration = 3f;
            int level = SaveManager.GetCurrentLevel(), crystals = SaveManager.GetTotalCrystals();
            // The crystal appears on the ship itself, so it is collected at once.
            Fly.ActivateCrystal(Ship.transform.position);
            EngineHost.Run(0.2f);
            Assert.Equal(1, TableOfResults.Instance.GetTotalCrystallPickUp());
            Assert.True(Until(() => Scene == nameof(Scenes.SpaceMapNew), 8f), "to the map");
            // On this level a victory advances the saved level by one and adds the collected
            // crystal to the saved total.
            Assert.Equal(level + 1, SaveManager.GetCurrentLevel());
            Assert.Equal(crystals + 1, SaveManager.GetTotalCrystals());
            Assert.True(TableOfResults.Instance.IsVictoryLast());
            // The results canvas is present after arriving on the map.
            Assert.NotNull(Object.FindObjectOfType<TableOfResultsCanvas>());
        }

        [Fact]
        public void DefeatShowsTheLossThenTheResultsOnTheMap()
        {
            Play("SATELITE2");
            EngineHost.RegisterScene(nameof(Scenes.SpaceMapNew), () => { });
            int level = SaveManager.GetCurrentLevel();
            // 20 damage takes the whole health at once. The ship is destroyed without any frame
            // being run.
            Ship.MakeDamage(20);
            Assert.False(Ship.gameObject.activeSelf);
            // After the defeat the game runs at half speed and the low-health warning shows.
            Assert.Equal(0.5f, Time.timeScale);
            Assert.True(Find<Transform>("HUD/LowHealth").gameObject.activeSelf);
            EngineHost.Run(1.9f);   // a second at half speed
            // The loss text appears between 1.9 and 2.1 s after the defeat.
            Assert.False(Find<Transform>("HUD/LoseText").gameObject.activeSelf);
            EngineHost.Run(0.2f);
            Assert.True(Find<Transform>("HUD/LoseText").gameObject.activeSelf);
            Assert.True(Until(() => Scene == nameof(Scenes.SpaceMapNew), 1.1f), "to the map a second later");
            Assert.False(TableOfResults.Instance.IsVictoryLast());
            Assert.NotNull(Object.FindObjectOfType<TableOfResultsCanvas>());
            // A defeat leaves the saved level where it was and records the last result as a loss.
            Assert.Equal(level, SaveManager.GetCurrentLevel());
        }

        // ---- the comics level ----

        [Fact]
        public void ComicsLevelFliesItsListAtGradeZeroWaveAfterWaveAndGoesOnToTheNextComicOnTheTimer()
        {
            // The comics scene is loaded directly. No attack object is set, so the level does not
            // depend on the map's choice.
            Fixture.Load("SpaceFlyComics");
            // Grade 3 is saved, yet only stream 0 fires below, so this level ignores the saved
            // fire grade.
            SaveManager.SetCurrShipFireGrade(3);
            EngineHost.Run(6.05f);
            Assert.Equal("First Enemys Attack", Find<Text>("HUD/PlanetName").text);
            Assert.True(Find<Transform>("SpaceShip/FireStream0").gameObject.activeSelf);
            Assert.False(Find<Transform>("SpaceShip/FireStream3").gameObject.activeSelf);
            // 3.6 s into the attack, a single bee of the first wave is out.
            EngineHost.Run(3.6f);
            GameObject bee = Active("Bees").Single();   // the list's first wave: bees on path 2
            Assert.InRange(bee.transform.position.y, 0.4f, 1.4f);
            Vector2 away = ScreenPoint(-6f, -4f);
            // The far lower-left corner keeps the ship out of the bees' path and out of their
            // reach.
            EngineHost.Touch(away.x, away.y);   // the ship steered out of their way: they all fly by
            Assert.True(Until(() => Active("Bees").Length == 0, 15f), "the bees flown by");
            // No bee was killed, yet the wave still ends.
            Assert.Equal(0, Find<BeesPoolManager>("Bees").GetKilledBeesCount());
            // The next wave is triggered by the chunk's last bee leaving, not only by kills.
            Assert.True(Until(() => Active("Kamikadzes").Length > 0, 1f), "the next wave as the chunk's last bee leaves");
            // Setting the duration now makes the timer run out within the next two seconds.
            Find<SpaceFlyComicsController>("GameController").levelDuration = 5f;
            Assert.True(Until(() => Scene == nameof(Scenes.ComicStoryPart9_15), 2f), "the next comic on the timer");
        }

        [Fact]
        public void ComicsLevelGoesOnToTheNextComicWhenTheShipIsDestroyed()
        {
            Fixture.Load("SpaceFlyComics");
            EngineHost.Run(6.05f);
            // Destroying the ship changes the scene after a single frame, without the campaign's
            // slow-motion loss screen.
            Ship.MakeDamage(20);
            EngineHost.Frame();
            Assert.Equal(nameof(Scenes.ComicStoryPart9_15), Scene);
        }

        // ---- stage modification ----

        [Theory]
        [InlineData("SATELITE4", 0, 230, 255, false, 2f)]
        [InlineData("SATELITE6", 255, 120, 0, true, 5f)]
        public void StageColoursTheEnemiesAndFromStageFourShieldsThem(string attackObject, byte r, byte g, byte b, bool shield, float beeHealth)
        {
            // Each row gives an attack object, the enemies' expected tint, whether bees are
            // shielded and the bee's health. That health is 2 without a shield and 5 with one.
            Play(attackObject);
            Color color = new Color32(r, g, b, 255);
            // Passing true includes inactive children, so every pooled arrow and bomb must carry
            // the tint, not only those already out.
            Assert.All(new[] { "EnemyArrows", "EnemyBombs" }.SelectMany(p => EngineHost.FindPath(p).GetComponentsInChildren<SpriteRenderer>(true)),
                s => Assert.Equal(color, s.color));
            Assert.All(new[] { "Bees/Bee0/Flame", "Kamikadzes/Kamikadze0/Flame", "Shark/Flame", "Bomber1/Flame" },
                p => Assert.Equal(color, Find<ParticleSystem>(p).startColor));
            // A bee of the wave (stage 4 begins with bees, stage 3 with kamikadzes and then bees): its shield and its health.
            EngineHost.Run(3f);
            // On a stage that opens with kamikadzes, they are destroyed first to bring on the
            // bees.
            if (Active("Bees").Length == 0) DestroyWave();
            Assert.True(Until(() => Active("Bees").Length > 0, 1f), "a bee");
            EngineHost.Run(0.1f);
            GameObject bee = Active("Bees").First();
            Assert.Equal(shield, bee.transform.Find("Shield").gameObject.activeSelf);
            // Damage one short of the bee's health leaves it alive and its shield down; for the
            // 5-health row that is 4 damage. On the unshielded row the shield is off from the
            // start.
            Hit(bee, beeHealth - 1f);
            Assert.True(bee.activeSelf);
            Assert.False(bee.transform.Find("Shield").gameObject.activeSelf);
            // The last point of damage destroys the bee.
            Hit(bee, 1f);
            Assert.False(bee.activeSelf);
        }

        // ---- the player's ship ----

        [Fact]
        public void ShipFollowsTheFingerWithinItsLimitsOnceTheIntroIsOver()
        {
            // Load without Play, so a touch during the intro can be shown to have no effect.
            Load("SATELITE1");
            Vector2 start = Ship.transform.position, target = ScreenPoint(-2f, -3f);
            EngineHost.Touch(target.x, target.y);
            EngineHost.Run(1f);
            AssertAt(start.x, start.y, Ship.transform);   // the intro flies it
            // The finger is lifted so that a fresh touch after the intro can be tested.
            EngineHost.Release();
            // 1 + 5.2 = 6.2 s from the load, which is past the intro.
            EngineHost.Run(5.2f);
            EngineHost.Touch(target.x, target.y);
            EngineHost.Run(1f);
            // Within one second the ship reaches the touched point.
            AssertAt(-2f, -3f, Ship.transform);
            Vector2 corner = ScreenPoint(20f, 20f);
            EngineHost.Touch(corner.x, corner.y);   // the finger moves on, beyond the ship's limits
            EngineHost.Run(1.5f);
            // A touch far beyond the screen leaves the ship clamped at x = 8, y = 4.5, its
            // upper-right limit.
            AssertAt(8f, 4.5f, Ship.transform);
            Vector2 back = ScreenPoint(-8f, -4.5f);
            EngineHost.Touch(back.x, back.y);
            EngineHost.Run(0.3f);
            // Lifting the finger after 0.3 s toward (-8, -4.5) stops the ship partway.
            EngineHost.Release();   // the finger lifted, the ship stops where it is
            EngineHost.Run(0.1f);
            Vector2 left = Ship.transform.position;
            // Between -6 and 6 in x, so the ship neither stayed at the right edge nor reached the
            // left one.
            Assert.True(left.x < 6f && left.x > -6f);
            EngineHost.Run(0.5f);
            // Half a second later the ship has not moved: it does not drift once the finger is
            // lifted.
            AssertAt(left.x, left.y, Ship.transform);
        }

        [Fact]
        public void ShipLosesHealthAndIsHealed()
        {
            Play("SATELITE1");
            // 5 damage out of 20 leaves 15, as the bar shows. The hit flag is set and the red
            // damage frame becomes visible.
            Ship.MakeDamage(5);
            Assert.Equal(15f, Health, 3);
            Assert.True(Ship.HasBeenHitSinceLevelStart());
            Assert.True(Find<Image>("HUD/DamageFrame").color.a > 0.3f);
            // One AddHealth call brings the ship from 15 back to the full 20 and plays the cure
            // effect.
            Ship.AddHealth();
            Assert.Equal(20f, Health, 3);
            Assert.True(Find<ParticleSystem>("SpaceShip/CureEffect").isPlaying);
            // 19 damage leaves 1 health and the ship survives. One more point destroys it and ends
            // the level.
            Ship.MakeDamage(19);
            Assert.True(Ship.gameObject.activeSelf);
            Ship.MakeDamage(1);
            Assert.False(Ship.gameObject.activeSelf);
            Assert.True(Fly._isLevelEnded);
        }

        // ---- the ship's weapons ----

        [Fact]
        public void FireStreamOfTheSavedGradeShootsDownWhatFliesIntoIt()
        {
            Load("SATELITE1");
            // The grade is saved after the scene loads but before the attack begins, and it still
            // takes effect.
            SaveManager.SetCurrShipFireGrade(2);
            EngineHost.Run(6.05f);
            // Of the five streams, only the one matching grade 2 is active.
            Assert.Equal(new[] { false, false, true, false, false },
                Enumerable.Range(0, 5).Select(i => Find<Transform>("SpaceShip/FireStream" + i).gameObject.activeSelf));
            // Stream 2 fires in three lanes.
            Assert.Equal(3, Find<Transform>("SpaceShip/FireStream2").childCount);
            // A turret in the stream's lanes: two shells (its health at stage 1) bring it down.
            GameObject turret = EngineHost.FindPath("Turrets/Turret0");
            // Placed at (3, 0), the turret is in the path of the ship's stream.
            turret.GetComponent<TurretAttackBehaviour>().Activate(new Vector2(3f, 0f));
            int kills = TableOfResults.Instance.GetTotalKills();
            Assert.True(Until(() => !turret.activeSelf, 1.5f), "the turret is shot down");
            Assert.Equal(kills + 1, TableOfResults.Instance.GetTotalKills());
            // The shot-down turret leaves one explosion and adds one kill.
            Assert.Single(Active("Explosions"));
        }

        [Fact]
        public void RageRocketsFlyByTheSavedGradeAfterTheirCooldownAndDestroyEnemies()
        {
            Load("SATELITE1");
            // Rocket grade 1 launches four rockets, as counted below.
            SaveManager.SetCurrShipRocketsGrade(1);
            EngineHost.Run(6.05f);
            var button = Find<Button>("HUD/Controls/RocketsButton");
            // 6.05 + 0.5 = 6.55 s from the load, inside the 7 s cooldown, so the click launches
            // nothing.
            EngineHost.Click(button.gameObject);
            EngineHost.Run(0.5f);
            Assert.Empty(Active("RageRockets"));   // 7 s of cooldown from the start
            Assert.False(button.interactable);
            // 6.55 + 0.6 = 7.15 s, which is past the cooldown, so the button is enabled again.
            EngineHost.Run(0.6f);
            Assert.True(button.interactable);
            EngineHost.Click(button.gameObject);
            Assert.False(button.interactable);
            // After a launch the button blocks again, and its blocking fill restarts from full.
            Assert.True(Find<Image>("HUD/Controls/RocketsButton/BlockFiller").fillAmount > 0.99f);
            EngineHost.Run(0.15f);
            GameObject[] rockets = Active("RageRockets");
            Assert.Equal(4, rockets.Length);
            EngineHost.Run(0.8f);   // they spread out, then fly off to the right on a wave, trailing smoke
            Assert.True(Active("Smoke").Length >= 4);
            // The rightmost rocket. A turret is placed 1 unit ahead of it, in its flight path.
            Transform ahead = rockets.Select(r => r.transform).OrderBy(r => r.position.x).Last();
            GameObject turret = EngineHost.FindPath("Turrets/Turret1");
            turret.GetComponent<TurretAttackBehaviour>().Activate(ahead.position + new Vector3(1f, 0f));
            Assert.True(Until(() => !turret.activeSelf, 0.5f), "a rocket brings the turret down");
            // The rocket that hit the turret has gone back to its pool.
            Assert.Contains(rockets, r => !r.activeSelf);
            EngineHost.Run(3.5f);   // 4 s after their launch
            Assert.Empty(Active("RageRockets"));
        }

        [Fact]
        public void ARageRocketThatHitsAsItSpreadsOutIsPutBackUnlit()
        {
            Play("SATELITE1");
            Vector2 right = ScreenPoint(2f, 0f);   // where a turret stays in
            EngineHost.Touch(right.x, right.y);
            // 6.05 + 1 = 7.05 s from the load, just past the 7 s cooldown.
            EngineHost.Run(1f);   // and the cooldown is over
            Lift();
            EngineHost.Click(Find<Button>("HUD/Controls/RocketsButton").gameObject);
            EngineHost.Run(0.35f);
            // The rocket farthest from the ship is taken, and the turret is placed on it so the
            // hit happens while the rockets are still spreading.
            GameObject rocket = Active("RageRockets").OrderBy(r => Vector2.Distance(r.transform.position, Ship.transform.position)).Last();
            EngineHost.FindPath("Turrets/Turret0").GetComponent<TurretAttackBehaviour>().Activate(rocket.transform.position);
            Assert.True(Until(() => !rocket.activeSelf, 0.1f), "the rocket hits the turret");
            EngineHost.Run(0.5f);   // its spread would be over
            // After the spread would have ended, the rocket's first child is still off and the
            // rocket sits at the ship's position. So a rocket used up mid-spread stays in the pool
            // unlit.
            Assert.False(rocket.transform.GetChild(0).gameObject.activeSelf);
            AssertAt(Ship.transform.position.x, Ship.transform.position.y, rocket.transform);
        }

        // ---- the enemies ----

        [Fact]
        public void BeesFlyTheirPathShootAndHealTheShipWhenTheWholeChunkIsDestroyed()
        {
            Play("SATELITE1");
            EngineHost.Run(3f);
            // Four kamikadzes of the six reach the two-thirds signal that sends the bees.
            foreach (GameObject kamikadze in Active("Kamikadzes").Take(4)) Hit(kamikadze, 2f);
            EngineHost.Run(4f);   // the bees' chunk on the stage's first bee path (1), half a second apart
            GameObject[] bees = Active("Bees");
            // Eight bees are out.
            Assert.Equal(8, bees.Length);
            Assert.All(bees, b => Assert.InRange(b.transform.position.x, -11f, 11f));
            // The first bee launched is further left than the last, so the chunk flies leftward in
            // launch order.
            Assert.True(bees[0].transform.position.x < bees[7].transform.position.x);
            Assert.NotEmpty(Active("EnemyShells"));
            // The ship is first dropped to 15, so the full-chunk heal below can be seen.
            Ship.MakeDamage(5);
            for (int i = 0; i < 3; i++) Hit(bees[i], 2f);
            Assert.Empty(Active("Bonuses"));
            Hit(bees[3], 2f);   // every fourth bee drops a crystal
            // The fourth kill drops the chunk's first crystal, Crystal0, as the only pickup.
            Assert.Equal("Crystal0", Active("Bonuses").Single().name);
            for (int i = 4; i < 8; i++) Hit(bees[i], 2f);
            Assert.Equal(20f, Health, 3);   // the whole chunk: the ship is healed
            // 4 kamikadzes + 8 bees = 12 kills.
            Assert.Equal(12, TableOfResults.Instance.GetTotalKills());
        }

        [Fact]
        public void TheBeeLaunchedLastInAChunkIsTheLastOfTheChunkWhateverOrderTheyCameBackIn()
        {
            Play("SATELITE1");
            var pool = Find<BeesPoolManager>("Bees");
            // A chunk on path 0, sent directly.
            pool.ActivateBeesOnPath(0);
            EngineHost.Run(3.6f);
            foreach (GameObject bee in Active("Bees").Reverse()) Hit(bee, 2f);   // Bee7 goes back to the pool first, Bee0 last
            // Bee0 came back to the pool last, so it is launched last on path 1 and carries the
            // last-in-chunk flag. Bee7, which came back first, does not.
            pool.ActivateBeesOnPath(1);
            Assert.True(Find<BeeAttackBehaviour>("Bees/Bee0").isLastInChunk);
            Assert.False(Find<BeeAttackBehaviour>("Bees/Bee7").isLastInChunk);
        }

        [Fact]
        public void KamikadzesTakeTurnsOnTheirPairOfPathsAndRamTheShip()
        {
            Play("SATELITE1");
            // 2.9 s into the attack, the six kamikadzes of the first chunk are out.
            EngineHost.Run(2.9f);
            GameObject[] kamikadzes = Active("Kamikadzes");
            Assert.Equal(6, kamikadzes.Length);
            var heights = new float?[6];   // where each crosses x = 4, the second point of its path
            // Each kamikadze's y is recorded on the first frame it is left of x = 4. The wait ends
            // once all six have crossed.
            Assert.True(Until(() =>
            {
                for (int i = 0; i < 6; i++)
                    if (heights[i] == null && kamikadzes[i].transform.position.x < 4f) heights[i] = kamikadzes[i].transform.position.y;
                return heights.All(h => h != null);
            }, 4f), "the chunk passes x = 4");
            // Kamikadze i flies Path0 or Path1 of Paths6 by i % 2, so the chunk alternates between
            // its two paths. The precision of 1 rounds both heights to one decimal place.
            for (int i = 0; i < 6; i++)
                Assert.Equal(EngineHost.FindPath($"KamikadzePaths/Paths6/Path{i % 2}/Point1").transform.position.y, heights[i].Value, 1);
            // The ship waits on a point of the first path.
            Vector2 point = EngineHost.FindPath("KamikadzePaths/Paths6/Path0/Point2").transform.position, at = ScreenPoint(point.x, point.y);
            // The ship waits on Point2 of Path0, where an even-numbered kamikadze will ram it.
            EngineHost.Touch(at.x, at.y);
            Assert.True(Until(() => Health < 20f, 8f), "a kamikadze rams the ship");
            // A ram costs 3 health, 20 to 17. The rammer is gone and counts as one killed
            // kamikadze.
            Assert.Equal(17f, Health, 3);
            Assert.False(kamikadzes[0].activeSelf);
            Assert.Equal(1, Find<KamikadzesPoolManager>("Kamikadzes").GetKilledKamikadzesCount());
            // The level's last pair of paths is flown too (the list of stage 1 sends its second chunk there).
            Find<KamikadzesPoolManager>("Kamikadzes").ActivateKamikadzesOnPath(11);
            // Path 11 starts beyond the right edge, low down: x above 10 and y below -3.
            EngineHost.Run(0.1f);
            Assert.Contains(Active("Kamikadzes"), k => k.transform.position.x > 10f && k.transform.position.y < -3f);
        }

        [Fact]
        public void EverySixthKamikadzeAndEveryFourthBeeDropACrystalThoughTheirChunkIsStillComingIn()
        {
            Play("SATELITE1");
            // Counts only active pickups whose name begins with Crystal.
            int Crystals() => Active("Bonuses").Count(b => b.name.StartsWith("Crystal"));
            EngineHost.Run(1.2f);   // the chunk's first kamikadze is out, the others come after it
            // The first kamikadze is destroyed before the rest of its chunk has come in.
            Hit(Active("Kamikadzes").Single(), 2f);
            EngineHost.Run(2f);
            foreach (GameObject kamikadze in Active("Kamikadzes")) Hit(kamikadze, 2f);
            // The six kills together drop one crystal, even though the first was killed on its
            // own.
            Assert.Equal(1, Crystals());
            EngineHost.Run(0.1f);   // the bees' chunk, half a second apart
            // A bee killed before its chunk is complete still counts toward the four.
            Hit(Active("Bees").Single(), 2f);
            EngineHost.Run(1.6f);
            int crystals = Crystals();
            // The bees out after another 1.6 s, at half-second spacing, bring the kills to the
            // fourth, which drops one more crystal.
            foreach (GameObject bee in Active("Bees")) Hit(bee, 2f);
            Assert.Equal(crystals + 1, Crystals());
        }

        [Fact]
        public void AKamikadzePoolSmallerThanItsChunkGrowsAtTheFirstChunk()
        {
            Load("SATELITE1");
            Find<KamikadzesPoolManager>("Kamikadzes").Set("numberOfKamikadzesInChunk", 14);   // it holds 12
            // 7.25 s from the load, one kamikadze of the first chunk is out.
            EngineHost.Run(6.05f + 1.2f);
            Assert.Single(Active("Kamikadzes"));
            EngineHost.Run(4.6f);
            // After 4.6 s more, all 14 are out, two more than the pool held at the start.
            Assert.Equal(14, Active("Kamikadzes").Length);
        }

        [Fact]
        public void SharkComesInShootsArrowsInThreesAndWhenDestroyedLetsTheListGoOn()
        {
            Play("SATELITE7");   // stage 5 begins with a shark
            // 1.1 s into the attack the shark appears with its shield up.
            EngineHost.Run(1.1f);
            GameObject shark = EngineHost.FindPath("Shark");
            Assert.True(shark.activeSelf && shark.transform.Find("Shield").gameObject.activeSelf);
            EngineHost.Run(1f);
            // The shark stops at about x = 7.5.
            Assert.InRange(shark.transform.position.x, 7.4f, 7.6f);
            Assert.True(Until(() => Active("EnemyArrows").Length > 0, 3f), "arrows");
            EngineHost.Run(0.35f);
            // 0.35 s after the first arrow there are three, all to the left of the shark, flying
            // at the ship's side.
            Assert.Equal(3, Active("EnemyArrows").Length);
            Assert.All(Active("EnemyArrows"), a => Assert.True(a.transform.position.x < shark.transform.position.x));
            Hit(shark, 11f);   // 20 and 10 behind the shield at stage 5
            // 11 damage takes the 10 of the shield and 1 of the health, so the shield drops. 19
            // more gives 20 to the health, and the shark dies after 30 in all.
            Assert.False(shark.transform.Find("Shield").gameObject.activeSelf);
            Hit(shark, 19f);
            Assert.False(shark.activeSelf);
            // The shark drops one pickup and counts one kill. Within 0.1 s the list goes on with
            // kamikadzes.
            Assert.Single(Active("Bonuses"));
            Assert.Equal(1, TableOfResults.Instance.GetTotalKills());
            EngineHost.Run(0.1f);
            Assert.NotEmpty(Active("Kamikadzes"));
        }

        /// <summary>At stage 5 the shark, a bee, a turret and the bomber come again as strong as they came first.</summary>
        [Theory]
        [InlineData("Shark")]
        [InlineData("Bees/Bee0")]
        [InlineData("Turrets/Turret0")]
        [InlineData("Bomber5")]
        public void AnEnemyThatComesAgainTakesAsManyHitsAsAtItsFirstCome(string path)
        {
            Play("SATELITE7");
            GameObject enemy = EngineHost.FindPath(path);
            // Brings the enemy out, hits it with 1 damage at a time until the kill counter rises,
            // and returns the number of hits. The 300 cap keeps a miscounted enemy from looping
            // forever.
            int HitsToKill()
            {
                if (path.StartsWith("Bees")) Find<BeesPoolManager>("Bees").ActivateBeesOnPath(0);   // it is the first out
                else enemy.SetActive(true);   // as the level sends it
                EngineHost.Run(0.1f);
                int kills = TableOfResults.Instance.GetTotalKills(), hits = 0;
                while (TableOfResults.Instance.GetTotalKills() == kills && hits < 300) { Hit(enemy, 1f); hits++; }
                // The enemy must be back in its pool before it can be sent out a second time.
                Assert.True(Until(() => !enemy.activeSelf, 8f), "back in its pool");
                return hits;
            }
            // The left call runs first, so the first appearance is compared with the second.
            Assert.Equal(HitsToKill(), HitsToKill());
        }

        [Fact]
        public void TurretsComeEveryEighteenSecondsZigzagAndShootAtTheShip()
        {
            Play("SATELITE1");
            // 18.1 s into the attack, the first turret is out and the second is not yet.
            EngineHost.Run(18.1f);
            GameObject first = EngineHost.FindPath("Turrets/Turret0"), second = EngineHost.FindPath("Turrets/Turret1");
            Assert.True(first.activeSelf && !second.activeSelf);
            // The turret enters near x = 10.
            Assert.InRange(first.transform.position.x, 9.8f, 10f);
            float y = first.transform.position.y;
            Vector2 away = ScreenPoint(-6f, y > 0f ? -4.5f : 4.5f);   // the ship keeps out of its way
            EngineHost.Touch(away.x, away.y);
            EngineHost.Run(0.8f);
            Assert.True(first.transform.position.y < y - 0.4f);   // down for a second, then up
            // The second turret follows about a second after the first, at least 1.9 units away in
            // height.
            Assert.True(Until(() => second.activeSelf, 0.3f), "the second a second later");
            Assert.True(Mathf.Abs(second.transform.position.y - y) >= 1.9f);
            y = first.transform.position.y;
            EngineHost.Run(0.8f);
            // After moving down, the first turret is now moving up again.
            Assert.True(first.transform.position.y > y + 0.4f);
            Assert.True(Until(() => Active("EnemyShellsT").Length > 0, 3f), "a shell at the ship, 4 s after it came");
            Transform shell = Active("EnemyShellsT")[0].transform;
            Vector3 from = shell.position;
            EngineHost.Run(0.2f);
            Vector3 toShip = Ship.transform.position - from, moved = shell.position - from;
            // The turret shell's path from where it was seen stays within 10 degrees of the line
            // to the ship, so it is aimed at the ship.
            Assert.True(Vector3.Angle(toShip, moved) < 10f);
            int kills = TableOfResults.Instance.GetTotalKills();
            // 2 damage, its stage-1 health, destroys the turret and adds one kill.
            Hit(first, 2f);
            Assert.False(first.activeSelf);
            Assert.Equal(kills + 1, TableOfResults.Instance.GetTotalKills());
        }

        [Fact]
        public void CatcherClosesOnTheShipStrikesItAtMostOnceASecondAndFallsToFourHits()
        {
            Play("SATELITE1");
            Vector2 corner = ScreenPoint(8f, -4.5f);   // the catcher comes down on it: the ship's stream does not meet it
            EngineHost.Touch(corner.x, corner.y);
            EngineHost.Run(2f);
            GameObject catcher = EngineHost.FindPath("Catcher");
            catcher.SetActive(true);   // as the level does every other 18 s
            // On activation the catcher's lightning is on at once.
            Assert.True(Find<Platformer.LightningBoltScript>("Catcher/Lighting").IsActive);
            Assert.True(Until(() => Health < 20f, 15f), "the lightning strikes the ship");
            // One lightning strike costs 1 health, and it comes when the catcher is within 0.5 of
            // the ship.
            Assert.Equal(19f, Health, 3);
            Assert.True(Vector2.Distance(catcher.transform.position, Ship.transform.position) < 0.5f);
            EngineHost.Run(0.9f);
            // 0.9 s later there has been no second strike, which keeps strikes at most once a
            // second.
            Assert.Equal(19f, Health, 3);
            Hit(catcher, 1f);   // one hit breaks its lightning
            // Breaking the lightning also stops its sound, and no more damage follows.
            Assert.False(AudioController.IsSoundPlaying("zvuk_molnii"));
            EngineHost.Run(3f);
            Assert.Equal(19f, Health, 3);
            int kills = TableOfResults.Instance.GetTotalKills();
            // Three more hits make four in all, which destroys the catcher and counts one kill.
            for (int i = 0; i < 3; i++) Hit(catcher, 1f);
            Assert.False(catcher.activeSelf);
            Assert.Equal(kills + 1, TableOfResults.Instance.GetTotalKills());
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TheBombersSoundFollowsTheSoundsSetting(bool on)
        {
            Load("SATELITE1");
            GameSettings.EnableSounds(on);
            // One frame applies the setting: the bomber's audio is muted exactly when sounds are
            // off.
            EngineHost.Frame();
            Assert.Equal(!on, Find<AudioSource>("Bomber1").mute);
        }

        // ---- enemy projectiles ----

        [Fact]
        public void EnemyProjectilesHitTheShipForTheirStageDamageAndGoBackToTheirPools()
        {
            Play("SATELITE4");   // shells 2, turret shells 2, arrows 2, bombs 4
            Vector2 ship = Ship.transform.position;
            // A shell 2 units to the right, flying left, hits the ship for 2 (20 to 18). It goes
            // back to its pool and leaves a purple explosion.
            EnemyShellsPoolManager.Instance.ActivateShell(ship + new Vector2(2f, 0f), Vector2.left);
            Assert.True(Until(() => Health < 20f, 1f), "the shell hits");
            Assert.Equal(18f, Health, 3);
            Assert.Empty(Active("EnemyShells"));
            Assert.Single(Active("PurpleExplosions"));
            EnemyBombsPoolManager.Instance.ActivateBomb(ship + new Vector2(2f, 0f), Vector2.left);
            // The bomb's trail plays while it flies. Its hit costs 4, 18 to 14.
            Assert.True(Find<ParticleSystem>("EnemyBombs/EnemyBombs0/Trail").isPlaying);
            EngineHost.Run(0.5f);
            Assert.Equal(14f, Health, 3);
            // An arrow 4 units to the right, given no direction, still hits for 2: 14 to 12.
            EnemyArrowsPoolManager.Instance.ActivateArrow(ship + new Vector2(4f, 0f));
            EngineHost.Run(0.5f);
            Assert.Equal(12f, Health, 3);
            Vector2 from = ship + new Vector2(2f, 2f);
            // A turret shell from the upper right, aimed down at the ship, costs 2: 12 to 10.
            EnemyShellsTPoolManager.Instance.ActivateShell(from, (ship - from).normalized);
            EngineHost.Run(0.6f);
            Assert.Equal(10f, Health, 3);
            // Every projectile that hit has gone back to its pool.
            Assert.Empty(Active("EnemyBombs").Concat(Active("EnemyArrows")).Concat(Active("EnemyShellsT")));
            // One that misses goes back to its pool at the end of its life.
            EnemyShellsPoolManager.Instance.ActivateShell(new Vector2(8f, 4f), Vector2.left);
            // A shell that misses is still out at 3.9 s and gone by 4.1 s.
            EngineHost.Run(3.9f);
            Assert.Single(Active("EnemyShells"));
            EngineHost.Run(0.2f);
            Assert.Empty(Active("EnemyShells"));
        }

        // ---- asteroids and stones ----

        [Fact]
        public void AsteroidsComeFromTheSpawnPointAndBreakInTwoHits()
        {
            Play("SATELITE1");
            // An asteroid comes within 5 s.
            Assert.True(Until(() => Active("Asteroids").Length > 0, 5f), "an asteroid");
            GameObject asteroid = Active("Asteroids")[0];
            // It enters at about x = 11, the spawn point, and then moves left.
            Assert.InRange(asteroid.transform.position.x, 10.9f, 11.1f);
            // The pieces' local positions are saved so the reset can be checked later.
            Vector3[] parts = asteroid.transform.Cast<Transform>().Select(t => t.localPosition).ToArray();
            EngineHost.Run(0.5f);
            Assert.True(asteroid.transform.position.x < 10.5f);
            // Two 1-damage hits break it: the collider turns off and a big explosion plays.
            Hit(asteroid, 1f);
            Hit(asteroid, 1f);
            Assert.False(asteroid.GetComponent<CircleCollider2D>().enabled);
            Assert.NotEmpty(Active("BigExplosions"));
            EngineHost.Run(1f);
            Assert.NotEqual(parts[0], asteroid.transform.GetChild(0).localPosition);   // its pieces fly apart
            // 1 + 4.1 s after the break it is inactive, with every piece back in its saved place.
            EngineHost.Run(4.1f);
            Assert.False(asteroid.activeSelf);   // and 5 s later it is back in the pool, whole
            Assert.Equal(parts, asteroid.transform.Cast<Transform>().Select(t => t.localPosition).ToArray());
        }

        [Fact]
        public void StonesBreakOnEnemyShellsAndOnTheShip()
        {
            Play("SATELITE1");
            var stones = Find<EnemyAsteroidsPoolManager>("Stones");
            // A stone at (2, 3), held for 0.1 s before an enemy shell appears on it.
            stones.ActivateRandomAsteroid(new Vector2(2f, 3f));
            GameObject stone = Active("Stones").Single();
            EngineHost.Run(0.1f);
            EnemyShellsPoolManager.Instance.ActivateShell(stone.transform.position, Vector2.left);
            // The shell breaks the stone and is spent itself, leaving both explosion kinds.
            Assert.True(Until(() => !stone.activeSelf, 0.5f), "an enemy shell breaks the stone");
            Assert.Empty(Active("EnemyShells"));
            Assert.NotEmpty(Active("PurpleExplosions"));
            Assert.NotEmpty(Active("Explosions"));
            stones.ActivateRandomAsteroid((Vector2)Ship.transform.position + new Vector2(1.5f, 0f));   // a medium one
            Assert.True(Until(() => Health < 20f, 1f), "the stone hits the ship");
            // A medium stone hitting the ship costs 2: 20 to 18. It then leaves the pool's active
            // set.
            Assert.Equal(18f, Health, 3);
            EngineHost.Run(0.1f);
            Assert.Empty(Active("Stones"));
        }

        [Fact]
        public void StonesPoolGrowsWhenAllItsStonesAreOutAndTakesBackTheNewOne()
        {
            Play("SATELITE1");
            var stones = Find<EnemyAsteroidsPoolManager>("Stones");
            for (int i = 0; i < 4; i++) stones.ActivateRandomAsteroid(new Vector2(8f, 4f));   // it holds three
            Assert.Equal(4, Active("Stones").Length);
            // After 7 s every stone has gone back, including the one added to the pool.
            EngineHost.Run(7f);
            Assert.Empty(Active("Stones"));
        }

        // ---- pickups ----

        [Fact]
        public void PickupsHealDoubleTheFireShieldAndCountCrystals()
        {
            Play("SATELITE1");
            // The bonus spawner lives on the GameController object.
            var bonuses = Find<BonusesSpawnController>("GameController");
            // A pickup 1.5 units in front of the ship drifts into it within a second.
            Vector2 ahead = (Vector2)Ship.transform.position + new Vector2(1.5f, 0f);
            Ship.MakeDamage(10);
            bonuses.SpawnBonus(ahead, Enums.FlyBonusType.FIRST_AID_KIT);   // it drifts left into the ship
            // From 10 health, the first-aid kit heals the ship to the full 20.
            Assert.True(Until(() => Health == 20f, 1f), "healed");
            Assert.Empty(Active("Bonuses"));

            bonuses.SpawnBonus(ahead, Enums.FlyBonusType.DOUBLE_FIRE);
            // Double fire switches to the power-up stream instead of stream 0. After 5.1 s the
            // normal stream is back.
            Assert.True(Until(() => Fly.GetDoubleFireBonusCount() == 1, 1f), "double fire");
            Assert.True(Find<Transform>("SpaceShip/FireStreamPowerUp").gameObject.activeSelf);
            Assert.False(Find<Transform>("SpaceShip/FireStream0").gameObject.activeSelf);
            EngineHost.Run(5.1f);
            Assert.True(Find<Transform>("SpaceShip/FireStream0").gameObject.activeSelf);

            bonuses.SpawnBonus(ahead, Enums.FlyBonusType.SHIELD);
            Assert.True(Until(() => Find<Transform>("SpaceShip/Shield").gameObject.activeSelf, 1f), "shield");
            // The shield turns off the ship's collider, so the shell fired at it does no damage.
            Assert.False(Ship.GetComponent<Collider2D>().enabled);
            EnemyShellsPoolManager.Instance.ActivateShell(ahead, Vector2.left);
            EngineHost.Run(0.5f);
            Assert.Equal(20f, Health, 3);
            EngineHost.Run(9.5f);
            // 0.5 + 9.5 = 10 s after the shield was taken, the collider is enabled again.
            Assert.True(Ship.GetComponent<Collider2D>().enabled);

            // The crystals label shows the factory total plus the crystals picked up in this
            // level.
            int total = SpaceMap.FactoryManager.totalCrystals;
            Fly.ActivateCrystal(ahead);
            Assert.True(Until(() => TableOfResults.Instance.GetTotalCrystallPickUp() == 1, 1f), "a crystal");
            Assert.Equal((total + 1).ToString(), Find<Text>("HUD/CrystalsLabel").text);
        }

        [Fact]
        public void ASecondDoubleFireBonusKeepsThePowerUpFiveSecondsFromItsPickup()
        {
            Play("SATELITE1");
            var bonuses = Find<BonusesSpawnController>("GameController");
            Vector2 ahead = (Vector2)Ship.transform.position + new Vector2(1.5f, 0f);
            // Each pickup is followed by 3 s, so the second bonus comes about 3 s after the first.
            for (int count = 1; count <= 2; count++)
            {
                bonuses.SpawnBonus(ahead, Enums.FlyBonusType.DOUBLE_FIRE);
                Assert.True(Until(() => Fly.GetDoubleFireBonusCount() == count, 1f), "double fire");
                EngineHost.Run(3f);
            }
            // 6 s after the first pickup, but only 3 s after the second, the power-up is still on.
            Assert.True(Find<Transform>("SpaceShip/FireStreamPowerUp").gameObject.activeSelf);
            // 2.1 s more makes 5.1 s after the second pickup: the power-up ends and stream 0 is
            // back.
            EngineHost.Run(2.1f);
            Assert.True(Find<Transform>("SpaceShip/FireStream0").gameObject.activeSelf);
            Assert.False(Find<Transform>("SpaceShip/FireStreamPowerUp").gameObject.activeSelf);
        }
    }
}
