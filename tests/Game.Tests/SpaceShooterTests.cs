/*
 * Drives the SpaceShooter scene through EngineHost with a fixed random seed. Load seeds Random,
 * loads the level, sets the attack object the map would leave and registers an empty SpaceMapNew,
 * so that a return to the map can be seen. The helpers spawn asteroids and enemy rockets from
 * their pools, tap at world points through the main camera, and read the score as the progress bar
 * slider times 100. Tests wait on game time with Until, imported from Fixture, or with
 * EngineHost.Run, then check the station's health, the pools' active children, Time.timeScale and
 * what SaveManager kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenveFen;
using SpaceFly.Bonuses;
using SpaceShooter;
using SpaceShooter.GameController;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Fixture;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Game.Tests
{
    public class SpaceShooterTests
    {
        // ---- the level ----

        [Theory]
        [InlineData("SATELITE3", 1, 1.06f)]
        [InlineData("", 0, 1.02f)]
        public void TheAttackObjectSetsTheSpeedAndThePlanet(string attackObject, int planet, float timeScale)
        {
            // SATELITE3 shows Planet2 at a speed of 1.06, and no attack object shows Planet1 at
            // 1.02; the fixed step scales with it, 0.02 × 1.06 = 0.0212.
            Load(attackObject);
            for (int i = 1; i <= 5; i++)
                Assert.Equal(i == planet + 1, Path("Planet" + i).activeSelf);
            Assert.Equal(timeScale, Time.timeScale, 4);
            Assert.Equal(timeScale * 0.02f, Time.fixedDeltaTime, 4);
        }

        [Fact]
        public void AsteroidsSpawnOnTheirTimersFromTheScreenEdgesAndPauseAtTheEndOfEachWave()
        {
            Load();
            var spawns = new List<(string size, float time, Vector2 at)>();
            var seen = new HashSet<GameObject>();
            // Collects each asteroid activation until 43 s of game time have passed.
            while (Time.time < 43f)
            {
                EngineHost.Frame();
                foreach (string size in new[] { "Small", "Medium", "Large" })
                foreach (Transform asteroid in Path("Asteroids" + size).transform)
                {
                    // An asteroid that has gone inactive is dropped from seen, so its reuse from
                    // the pool counts as a new spawn.
                    if (!asteroid.gameObject.activeSelf) seen.Remove(asteroid.gameObject);
                    else if (seen.Add(asteroid.gameObject)) spawns.Add((size, Time.time, asteroid.position));
                }
                if (Station.GetHealth() < 5f) Station.AddHealth();   // a first-aid kit now and then keeps the level going
            }

            // Every spawn point is one of Constants.SCREEN_POINTS, and no two spawns in a row
            // share one.
            Assert.All(spawns, s => Assert.Contains(s.at, Constants.SCREEN_POINTS));
            for (int i = 1; i < spawns.Count; i++) Assert.NotEqual(spawns[i - 1].at, spawns[i].at);
            foreach (var (size, every) in new[] { ("Small", 2f), ("Medium", 3f), ("Large", 4.5f) })
            {
                // Only spawns before 39 s are timed. Each size starts after its own interval (2, 3
                // or 4.5 s) and repeats at that interval, within 0.05 s.
                float[] times = spawns.Where(s => s.size == size && s.time < 39f).Select(s => s.time).ToArray();
                Assert.InRange(times[0], every, every + 0.05f);
                for (int i = 1; i < times.Length; i++) Assert.InRange(times[i] - times[i - 1], every, every + 0.05f);
            }
            // No asteroid comes between 39.1 and 41.9 s, the pause at the end of the wave, and
            // small ones return after it.
            Assert.DoesNotContain(spawns, s => s.time > 39.1f && s.time < 41.9f);
            Assert.Contains(spawns, s => s.size == "Small" && s.time > 41.9f);
        }

        [Fact]
        public void WinningMarksTheSatelliteConqueredSavesTheCrystalsAndReturnsToTheMapsResults()
        {
            Load("SATELITE3");
            // This time the real map builder is registered, so that the results table appears
            // after the return.
            EngineHost.RegisterScene("SpaceMapNew", GamePlayer.SpaceMapScene.SpaceMapNew, (int)Scenes.SpaceMapNew);
            int crystals = SaveManager.GetTotalCrystals();
            Level.AddTotalCrystalsNumber(4);
            Level.AddGameScore(100);
            EngineHost.Frame();
            Assert.Equal(1.06f, Time.timeScale, 4);   // 100 is not yet more than 100

            GameObject asteroid = Spawn("AsteroidsSmall", new Vector2(3f, 0f));
            Shoot(asteroid.transform.position);   // the last point
            Assert.True(Until(() => Time.timeScale < 1f, 1f), "won");
            // The win slows the game to 0.2, stops shooting and saves the satellite as conquered
            // at once.
            Assert.Equal(0.2f, Time.timeScale, 4);
            Assert.False(Level.isShootingAllowed);
            Assert.True(SaveManager.IsConqueredState("SATELITE3"));
            // Still in the shooter at 0.9 s and on the map by 1.1 s, with the speed back to 1 and
            // the 4 crystals added to the wallet.
            EngineHost.Run(0.9f);
            Assert.Equal("SpaceShooter", SceneManager.GetActiveScene().name);

            EngineHost.Run(0.2f);
            Assert.Equal("SpaceMapNew", SceneManager.GetActiveScene().name);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(crystals + 4, SaveManager.GetTotalCrystals());
            EngineHost.Run(3f);
            Transform table = Object.FindObjectOfType<Platformer.UI.TableOfResultsCanvas>()?.transform;
            Assert.True(table != null && table.Find("Kills").gameObject.activeSelf, "the results shown and filled");
            // The conquest and the crystals survive a restart of InitScene.
            Fixture.Restart("InitScene");
            Assert.True(SaveManager.IsConqueredState("SATELITE3"));
            Assert.Equal(crystals + 4, SaveManager.GetTotalCrystals());
        }

        [Fact]
        public void LosingBlowsUpTheStationAndReturnsToTheMapWithNothingWon()
        {
            Load("SATELITE3");
            int crystals = SaveManager.GetTotalCrystals();
            Level.AddTotalCrystalsNumber(4);
            // 21 damage is more than the full 20 health.
            Station.MakeDamage(21f);
            EngineHost.Frame();
            Assert.False(Station.gameObject.activeSelf);
            Assert.True(AudioController.IsSoundPlaying("defeat"));
            // The station's explosion plays at the origin, the station's position, and the game
            // slows to 0.2.
            Assert.Contains(Path("Explosions").transform.Cast<Transform>(), e => e.gameObject.activeSelf && e.position == Vector3.zero);
            Assert.Equal(0.2f, Time.timeScale, 4);
            EngineHost.Run(1.1f);
            Assert.Equal("SpaceMapNew", SceneManager.GetActiveScene().name);
            // A loss does not save the conquest, and the 4 crystals collected are not added.
            Assert.False(SaveManager.IsConqueredState("SATELITE3"));
            Assert.Equal(crystals, SaveManager.GetTotalCrystals());
        }

        // ---- the station ----

        [Fact]
        public void TheTurretAimsAtTheFingerAndFiresLasersAtItsRate()
        {
            Load();
            Vector2 finger = new Vector2(4f, 3f);
            Touch(finger);
            float start = Time.time;
            // The finger is held at (4, 3) for 0.8 s of game time.
            Until(() => Time.time >= start + 0.8f, 1f);

            Transform turret = Path("Station/Turret").transform;
            // The turret's up axis points at the finger, and the body has turned to the turret's
            // rotation.
            Assert.True(Vector2.Angle(turret.up, finger - (Vector2)turret.position) < 0.1f, "the turret points at the finger");
            Assert.True(Quaternion.Angle(turret.rotation, Path("Station/StationBody").transform.rotation) < 0.1f, "the body has followed");
            Transform[] shells = ActiveShells();
            Assert.Equal(4, shells.Length);   // at 0, 0.225, 0.45 and 0.675 s
            foreach (Transform shell in shells)
            {
                Vector2 toFinger = finger - (Vector2)shell.position, heading = shell.up;
                // The 2D cross product of the shell's heading and its offset to the finger is near
                // 0, so the two are parallel.
                Assert.True(Mathf.Abs(toFinger.x * heading.y - toFinger.y * heading.x) < 0.05f, "each shell flies on a line through the finger");
            }

            // While paused, no shell is fired in 0.5 s; the fifth comes within 0.1 s of resuming.
            PauseManager.Instance.SetPause(true, false);
            EngineHost.Run(0.5f);
            Assert.Equal(4, ActiveShells().Length);
            PauseManager.Instance.SetPause(false, false);
            EngineHost.Run(0.1f);
            Assert.Equal(5, ActiveShells().Length);

            // After the release no more shells are fired.
            EngineHost.Release();
            EngineHost.Run(0.5f);
            Assert.Equal(5, ActiveShells().Length);
        }

        [Fact]
        public void TheStationTakesDamageAndAFirstAidKitHealsIt()
        {
            Load();
            Image bar = Path("Canvas/HealthBar/Fill").GetComponent<Image>();
            Vector3 camera = Camera.main.transform.position;
            Station.MakeDamage(5f);
            EngineHost.Frame();
            // Health is out of 20: 5 damage leaves 15, and the bar shows 15 / 20 = 0.75.
            Assert.Equal(15f, Station.GetHealth());
            Assert.Equal(0.75f, bar.fillAmount, 4);
            Assert.True(Path("Canvas/ScreenFrames/DamageFrame").GetComponent<Image>().color.a > 0f);
            // The hit shakes the camera, which is back where it was after 0.5 s.
            Assert.NotEqual(camera, Camera.main.transform.position);
            EngineHost.Run(0.5f);
            Assert.Equal(camera, Camera.main.transform.position);

            // A first-aid kit restores the full 20; 1 more damage then leaves 19, and the bar
            // shows 0.95.
            Station.AddHealth();
            Assert.Equal(1f, bar.fillAmount);
            Assert.True(Path("Station/CureEffect").GetComponent<ParticleSystem>().isPlaying);
            Station.MakeDamage(1f);
            Assert.Equal(19f, Station.GetHealth());
            Assert.Equal(0.95f, bar.fillAmount, 4);
        }

        // ---- asteroids ----

        [Fact]
        public void ALaserKillScoresByTheAsteroidsSizeAndFillsTheBar()
        {
            Load();
            float score = 0f;
            foreach (var (size, at, points) in new[] { ("Small", new Vector2(3f, 0f), 1), ("Medium", new Vector2(-3f, 1f), 2), ("Large", new Vector2(0f, -3f), 3) })
            {
                // Small, medium and large kills score 1, 2 and 3 points: 6 in all, which is 0.06
                // on the slider.
                GameObject asteroid = Spawn("Asteroids" + size, at);
                Shoot(at);
                Assert.True(Until(() => !asteroid.activeSelf, 1f), size + " should be shot down");
                score += points;
                Assert.Equal(score, Score, 3);
                Assert.Contains(Path("Explosions").transform.Cast<Transform>(), e => e.gameObject.activeSelf && Vector2.Distance(e.position, asteroid.transform.position) < 0.01f);
            }
            // Each laser is gone after its hit.
            Assert.Empty(ActiveShells());
            Assert.Equal(0.06f, Path("Canvas/ProgressBar").GetComponent<Slider>().value, 4);
        }

        [Fact]
        public void SomeKillsLeaveABonusACrystalOrARocketWhereTheAsteroidWas()
        {
            Load();
            var lasers = LaserShellsPoolManager.Instance;
            int drops = 0, kills = 0;
            for (; kills < 30; kills++)
            {
                // x runs −4, −3 … 3 and then repeats (kills % 8), at y = 3.5.
                Vector2 at = new Vector2(-4f + kills % 8, 3.5f);
                GameObject asteroid = Spawn("AsteroidsLarge", at);
                // Each laser starts at the asteroid's own position and heads up.
                lasers.ActivateLaserShell(asteroid.transform.position, Vector2.up);
                // The asteroid's first child becoming active marks the hit, before the asteroid
                // itself goes.
                Assert.True(Until(() => asteroid.transform.GetChild(0).gameObject.activeSelf, 0.1f), "hit");
                Transform[] dropped = Path("Bonuses").transform.Cast<Transform>().Concat(Path("EnemyRockets").transform.Cast<Transform>())
                    .Where(t => t.gameObject.activeSelf).ToArray();
                // A kill leaves at most one bonus or rocket, on the asteroid's position. It is
                // switched off at once, so the next kill's count starts from none.
                Assert.InRange(dropped.Length, 0, 1);
                if (dropped.Length == 1)
                {
                    drops++;
                    Assert.True(Vector2.Distance(asteroid.transform.position, dropped[0].position) < 0.05f, "where the asteroid was");
                    dropped[0].gameObject.SetActive(false);
                }
                Assert.True(Until(() => !asteroid.activeSelf, 0.2f), "gone after its flash");
            }
            // With seed 8 the drops are the same on every run; the range is wide around 40 % of
            // 30, which is 12.
            Assert.InRange(drops, 3, 27);   // 40 % of the large ones
        }

        [Fact]
        public void AnAsteroidThatReachesTheStationDamagesIt()
        {
            Load();
            GameObject[] asteroids = { Spawn("AsteroidsSmall", new Vector2(3f, 0f)), Spawn("AsteroidsMedium", new Vector2(-3f, 0f)), Spawn("AsteroidsLarge", new Vector2(0f, 3f)) };
            // All three reach the station within 5 s, and together they take 20 − 17 = 3 health
            // without scoring.
            Assert.True(Until(() => asteroids.All(a => !a.activeSelf), 5f));
            Assert.Equal(17f, Station.GetHealth());
            Assert.Equal(0f, Score);
        }

        [Fact]
        public void TheShieldTakesTheHitsInsteadOfTheStationUntilItWearsOut()
        {
            Load();
            var shield = Path("Station/Shield").GetComponent<ShieldController>();
            shield.Activate();
            GameObject small = Spawn("AsteroidsSmall", new Vector2(3.5f, 0f));
            GameObject rocket = Rocket(new Vector2(-3.5f, 0f));
            EngineHost.Click(rocket);
            Assert.True(Until(() => !small.activeSelf && !rocket.activeSelf, 3f));
            // Behind the shield the station keeps its 20 health.
            Assert.Equal(20f, Station.GetHealth());
            Assert.True(shield.gameObject.activeSelf);
            Assert.Equal(1f, Score, 3);   // the small one scores on the shield, the rocket does not

            GameObject medium = Spawn("AsteroidsMedium", new Vector2(0f, 3.5f));
            Assert.True(Until(() => !medium.activeSelf, 3f));
            Assert.True(shield.gameObject.activeSelf);
            Assert.Equal(1f, Score, 3);   // nor does the medium one

            GameObject large = Spawn("AsteroidsLarge", new Vector2(0f, -3.5f));
            Assert.True(Until(() => !large.activeSelf, 3f));
            Assert.False(shield.gameObject.activeSelf, "three hits wear it out");
            // The large asteroid raises the score from 1 to 4 and wears the shield out, with the
            // station still at 20.
            Assert.Equal(4f, Score, 3);
            Assert.Equal(20f, Station.GetHealth());
        }

        [Fact]
        public void TheShieldUpAgainTakesItsThreeHitsAgain()
        {
            Load();
            var shield = Path("Station/Shield").GetComponent<ShieldController>();
            for (int round = 0; round < 2; round++)
            {
                // Activate starts the shield over, so the second round again needs exactly three
                // GetDamage calls.
                shield.Activate();
                shield.GetDamage();
                shield.GetDamage();
                Assert.True(shield.gameObject.activeSelf);
                shield.GetDamage();
                Assert.False(shield.gameObject.activeSelf, "three hits wear it out");
            }
        }

        // ---- mockingbirds ----

        [Fact]
        public void MockingbirdsFlyTheirPathFireAHomingShellAndScoreAtThePathsEnd()
        {
            Load();
            // Runs to 2.1 s of game time, when exactly one mockingbird is out; its path is the one
            // whose first point is within 1 unit of it in x.
            Until(() => Time.time >= 2.1f, 3f);
            Transform bird = Path("Mockingbirds").transform.Cast<Transform>().Single(b => b.gameObject.activeSelf);
            Transform path = Path("MockingbirdPaths").transform.Cast<Transform>().Single(p => Mathf.Abs(p.GetChild(0).position.x - bird.position.x) < 1f);
            Assert.Equal(path.GetChild(0).position.y, bird.position.y, 0);

            Assert.True(Until(() => Object.FindObjectOfType<EnemyMBShellController>() != null, 11f));
            var shell = Object.FindObjectOfType<EnemyMBShellController>().transform;
            Vector3 station = Path("Station/StationBody").transform.position;
            float distance = Vector3.Distance(shell.position, station), health = Station.GetHealth();
            // The homing shell's distance to the station never grows from one frame to the next;
            // the loop ends when the shell object is destroyed and compares equal to null.
            while (shell != null)
            {
                Assert.True(Vector3.Distance(shell.position, station) <= distance);
                distance = Vector3.Distance(shell.position, station);
                health = Station.GetHealth();
                EngineHost.Frame();
            }
            // health holds the value from the frame before the shell hit, so the drop measured is
            // that hit alone: 0.5.
            Assert.Equal(health - 0.5f, Station.GetHealth());
            Assert.NotNull(GameObject.Find("ShellExplosion(Clone)"));

            Assert.True(Until(() => !bird.gameObject.activeSelf, 6f));
            // A bird that reaches its path's last point leaves there and still scores 1 point and
            // one kill.
            Assert.Equal(path.GetChild(path.childCount - 1).position.x, bird.position.x, 1);
            Assert.Equal(1f, Score, 3);
            Assert.Equal(1, TableOfResults.Instance.GetTotalKills());
        }

        [Fact]
        public void AShotMockingbirdExplodesAndScores()
        {
            Load();
            Until(() => Time.time >= 3f, 4f);
            Transform bird = Path("Mockingbirds").transform.Cast<Transform>().First(b => b.gameObject.activeSelf);
            // A laser placed on the bird, pointing down, brings it down within 0.1 s.
            LaserShellsPoolManager.Instance.ActivateLaserShell(bird.position, Vector2.down);
            Assert.True(Until(() => !bird.gameObject.activeSelf, 0.1f));
            Assert.Equal(1f, Score, 3);
            Assert.Equal(1, TableOfResults.Instance.GetTotalKills());
            Assert.Contains(Path("Explosions").transform.Cast<Transform>(), e => e.gameObject.activeSelf);
        }

        // ---- bonuses ----

        [Fact]
        public void FirstAidShieldAndLevelBoostDoWhatTheySayWhenShot()
        {
            Load();
            // The 5 damage first makes the first-aid kit's heal visible.
            Station.MakeDamage(5f);
            foreach (var (type, at) in new[] { ("FIRST_AID_KIT", new Vector2(3f, 2f)), ("SHIELD", new Vector2(-3f, 2f)), ("LEVEL_BOOST", new Vector2(0f, -3f)) })
            {
                GameObject bonus = Path("Bonuses/Bonus_" + type);
                bonus.GetComponent<BonusHandler>().Activate(at);
                Shoot(at);
                Assert.True(Until(() => Path("Bonuses/Bonus_" + type + "/PickUp").GetComponent<ParticleSystem>().isPlaying, 1f), type + " should be shot");
                Assert.True(Until(() => !bonus.activeSelf, 1f));
            }
            // The three bonuses together leave full health, a raised shield and a score of 5.
            Assert.Equal(20f, Station.GetHealth());
            Assert.True(Path("Station/Shield").activeSelf);
            Assert.Equal(5f, Score, 3);
        }

        [Fact]
        public void TheBombClearsAsteroidsMockingbirdsAndRocketsForAMoment()
        {
            Load();
            Until(() => Time.time >= 3.5f, 4f);
            GameObject rocket = Rocket(new Vector2(4f, -3f));
            Assert.Contains(Path("Mockingbirds").transform.Cast<Transform>(), b => b.gameObject.activeSelf);
            Assert.Contains(Path("AsteroidsSmall").transform.Cast<Transform>(), b => b.gameObject.activeSelf);
            GameObject bomb = Path("Bonuses/Bonus_BOMB");
            bomb.GetComponent<BonusHandler>().Activate(new Vector2(-2f, -3f));
            // A laser placed on the bomb sets it off at once.
            LaserShellsPoolManager.Instance.ActivateLaserShell(new Vector2(-2f, -3f), Vector2.down);
            EngineHost.Run(0.05f);

            // Within 0.05 s the destroy flag is set, every listed pool is empty, the camera has
            // zoomed in below 5 and the anger animation plays.
            Assert.True(Level.isDestroyAllAsteroidsAndEnemy);
            foreach (string pool in new[] { "Mockingbirds", "AsteroidsSmall", "AsteroidsMedium", "EnemyRockets" })
                Assert.DoesNotContain(Path(pool).transform.Cast<Transform>(), b => b.gameObject.activeSelf);
            Assert.True(Camera.main.orthographicSize < 5f);
            Assert.True(Path("DestroyAllAnger").GetComponent<Animation>().isPlaying);
            EngineHost.Run(0.1f);
            // The flag clears within 0.1 s, the camera is back at 5 after 1 s, and a new asteroid
            // then stays active.
            Assert.False(Level.isDestroyAllAsteroidsAndEnemy);
            EngineHost.Run(1f);
            Assert.Equal(5f, Camera.main.orthographicSize, 3);
            GameObject next = Spawn("AsteroidsSmall", new Vector2(3f, 3f));
            EngineHost.Run(0.1f);
            Assert.True(next.activeSelf, "asteroids come again");
        }

        [Fact]
        public void ABonusNobodyShootsFadesAway()
        {
            Load();
            GameObject bonus = Path("Bonuses/Bonus_LEVEL_BOOST");
            bonus.GetComponent<BonusHandler>().Activate(new Vector2(3f, 3f));
            // A bonus that is not shot is still there at 4.6 s and gone by 4.8 s, with no score.
            EngineHost.Run(4.6f);
            Assert.True(bonus.activeSelf);
            EngineHost.Run(0.2f);
            Assert.False(bonus.activeSelf);
            Assert.Equal(0f, Score);
        }

        [Fact]
        public void ABonusShotAndSentAgainStaysItsFullTime()
        {
            Load();
            GameObject bonus = Path("Bonuses/Bonus_LEVEL_BOOST");
            bonus.GetComponent<BonusHandler>().Activate(new Vector2(3f, 3f));
            Shoot(new Vector2(3f, 3f));
            Assert.True(Until(() => !bonus.activeSelf, 1.5f));
            // Reactivation after a shot restarts the bonus's time, so it is still active 4.6 s
            // later.
            bonus.GetComponent<BonusHandler>().Activate(new Vector2(-3f, 3f));
            EngineHost.Run(4.6f);
            Assert.True(bonus.activeSelf);
        }

        [Fact]
        public void AShotCrystalCountsForTheTable()
        {
            Load();
            Path("Bonuses").GetComponent<BonusesPoolManager>().SpawnCrystalBonus(new Vector3(4f, 2f, 0f));
            Transform crystal = Object.FindObjectOfType<CrystalController>().transform;
            EngineHost.Run(0.2f);
            // The crystal bonus drifts left from x = 4 within 0.2 s.
            Assert.True(crystal.position.x < 4f, "it drifts to the left");
            LaserShellsPoolManager.Instance.ActivateLaserShell(crystal.position, Vector2.up);
            EngineHost.Run(0.1f);
            Assert.Equal(1, TableOfResults.Instance.GetTotalCrystallPickUp());
            // The label shows the saved wallet plus the one crystal picked up here.
            Assert.Equal((SaveManager.GetTotalCrystals() + 1).ToString(), Path("Canvas/Crystals").GetComponent<Text>().text);
            Assert.True(Until(() => !crystal.gameObject.activeSelf, 1f));
        }

        // ---- enemy rockets ----

        [Fact]
        public void AnEnemyRocketPointsAtTheStationAndAShotScores()
        {
            Load();
            GameObject rocket = Rocket(new Vector2(4f, 3f));
            // The rocket at (4, 3) faces the origin: atan2(−3, −4) = −143.13°, which eulerAngles
            // reports as 216.87°.
            Assert.Equal(Mathf.Atan2(-3f, -4f) * Mathf.Rad2Deg + 360f, rocket.transform.eulerAngles.z, 2);
            EngineHost.Run(1f);
            // A rocket that nobody taps stays where it was left.
            Assert.Equal(new Vector3(4f, 3f, 0f), rocket.transform.position);
            Shoot(new Vector2(4f, 3f));
            Assert.True(Until(() => !rocket.activeSelf, 1f));
            Assert.Equal(1f, Score, 3);
            Assert.Equal(20f, Station.GetHealth());
        }

        [Fact]
        public void ATappedEnemyRocketFliesIntoTheStation()
        {
            Load();
            GameObject rocket = Rocket(new Vector2(4f, 3f));
            EngineHost.Click(rocket);
            EngineHost.Run(0.3f);
            Assert.True(rocket.activeSelf);
            // After a tap it starts from a distance of 5 and is within 4.5 of the station after
            // 0.3 s, then hits within 2.2 s for 2 damage and no score.
            Assert.True(rocket.transform.position.magnitude < 4.5f, "it sets off toward the station");
            Assert.True(Until(() => !rocket.activeSelf, 2.2f));
            Assert.Equal(18f, Station.GetHealth());
            Assert.Equal(0f, Score);
        }

        // ---- rage rockets ----

        [Fact]
        public void TheRageButtonLaunchesARingOfRocketsAfterItsCooldown()
        {
            Load();
            GameObject button = Path("Canvas/RageRocketsButton");
            Transform[] rockets = Path("Station/RageRockets").transform.Cast<Transform>().ToArray();
            // A press at the very start launches nothing, and the block filler shows the cooldown
            // running.
            EngineHost.Click(button);
            EngineHost.Run(0.2f);
            Assert.DoesNotContain(rockets, r => r.gameObject.activeSelf);
            Assert.True(Path("Canvas/RageRocketsButton/BlockFiller").GetComponent<Image>().fillAmount > 0.9f);

            EngineHost.Run(7f);
            Assert.True(button.GetComponent<Button>().interactable);
            // One frame with the destroy flag clears the asteroids and birds the level has spawned
            // so far, so none of them stops a rocket before the test's own asteroid.
            Level.isDestroyAllAsteroidsAndEnemy = true;   // a clear sky, as a bomb leaves it
            EngineHost.Frame();
            Level.isDestroyAllAsteroidsAndEnemy = false;
            // The asteroid at (8, 0) lies on the heading of rocket 0, at 0°.
            GameObject asteroid = Spawn("AsteroidsMedium", new Vector2(8f, 0f));
            EngineHost.Click(button);
            EngineHost.Run(0.3f);
            Assert.All(rockets, r => Assert.True(r.gameObject.activeSelf));
            Assert.False(button.GetComponent<Button>().interactable);
            Vector3[] before = rockets.Select(r => r.position).ToArray();
            EngineHost.Run(0.05f);
            // Each rocket's heading comes from its move over 0.05 s, normalised to 0–360°.
            float[] headings = rockets.Select((r, i) => Mathf.Repeat(Mathf.Atan2(r.position.y - before[i].y, r.position.x - before[i].x) * Mathf.Rad2Deg, 360f)).ToArray();
            for (int i = 0; i < rockets.Length; i++)
            {
                Assert.Equal(i * 45f, headings[i], 0);
                // Rocket i heads at i × 45°. Its move over 0.05 s is 15 × timeScale × 3/60, which
                // at 1.02 is 0.765 units, within ±1 %.
                Assert.InRange(Vector3.Distance(before[i], rockets[i].position), 0.99f * 15f * Time.timeScale * 3f / 60f, 1.01f * 15f * Time.timeScale * 3f / 60f);
            }
            EngineHost.Run(0.3f);
            Assert.False(asteroid.activeSelf, "the rocket on its way takes the asteroid out");
            Assert.False(rockets[0].gameObject.activeSelf, "and stops there");

            // About 4.3 s after launch every rocket is gone. The button is still disabled 6.65 s
            // after the press and enabled at 7.25 s.
            EngineHost.Run(3.7f);
            Assert.DoesNotContain(rockets, r => r.gameObject.activeSelf);
            EngineHost.Run(2.3f);
            Assert.False(button.GetComponent<Button>().interactable);
            EngineHost.Run(0.6f);
            Assert.True(button.GetComponent<Button>().interactable);
        }

        // ---- helpers ----

        static SpaceShooterLevelController Level => SpaceShooterLevelController.instance;
        static StationHandler Station => StationHandler.instance;
        /// <summary>
        /// The slider holds the score divided by 100, so 0.06 reads as 6 points.
        /// </summary>
        static float Score => Path("Canvas/ProgressBar").GetComponent<Slider>().value * 100f;

        /// <summary>The level started directly on that attack object, as the map leaves it; the map is an empty scene.</summary>
        static void Load(string attackObject = "")
        {
            // A fixed seed makes the spawns, drops and asteroid picks the same on every run.
            Random.InitState(8);
            Fixture.Load("SpaceShooter");
            SaveManager.SetCurrentAttackObject(attackObject);
            EngineHost.RegisterScene("SpaceMapNew", () => { }, (int)Scenes.SpaceMapNew);
            // One frame lets the level start with the attack object already set.
            EngineHost.Frame();
        }

        static GameObject Path(string path) => EngineHost.FindPath(path);

        static Transform[] ActiveShells() => Path("LaserShells").transform.Cast<Transform>().Where(s => s.gameObject.activeSelf).ToArray();

        static void Touch(Vector2 world)
        {
            // The world point is turned into screen pixels through the main camera, as a finger on
            // the screen would be.
            Vector3 screen = Camera.main.WorldToScreenPoint(world);
            EngineHost.Touch(screen.x, screen.y);
        }

        /// <summary>A tap at that point: the turret turns there and fires once.</summary>
        static void Shoot(Vector2 world)
        {
            EngineHost.Run(0.25f);   // the turret's rate
            // One frame of touch and one after the release make a single tap.
            Touch(world);
            EngineHost.Frame();
            EngineHost.Release();
            EngineHost.Frame();
        }

        /// <summary>An asteroid of that pool sent from that point, as the spawner sends them.</summary>
        static GameObject Spawn(string pool, Vector2 at)
        {
            Transform[] before = Path(pool).transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToArray();
            Path(pool).GetComponent<EnemyAsteroidsPoolManager>().ActivateRandomAsteroid(at);
            // Single throws unless exactly one asteroid became active on this call.
            return Path(pool).transform.Cast<Transform>().Single(t => t.gameObject.activeSelf && !before.Contains(t)).gameObject;
        }

        /// <summary>An enemy rocket left at that point, as an asteroid leaves one.</summary>
        static GameObject Rocket(Vector2 at)
        {
            Path("EnemyRockets").GetComponent<EnemyRocketsPoolManager>().ActivateRandomEnemyBonus(at);
            // Single throws unless exactly one rocket in the pool is active, so callers leave no
            // other rocket out.
            return Path("EnemyRockets").transform.Cast<Transform>().Single(t => t.gameObject.activeSelf).gameObject;
        }
    }
}
