/*
 * Plays each planet's boss fight and set-pieces in its own scene, and checks them through what can
 * be observed: animator states, particle systems, positions, the player's hits and velocity, scene
 * changes and the save. StartScene loads a scene, lets it run a second and keeps a finger on the
 * screen. Put moves the player directly, while Walk and Jump use the on-screen controls. HoldUntil
 * and Frame advance frame by frame while pinning the player to a spot at full health, so a fight
 * runs long without him dying. An attack is counted on the frame its animator state first appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Platformer;
using Platformer.Enemy;
using Platformer.LevelLogic;
using Platformer.Player;
using UnityEngine;
using Xunit;
using static Game.Tests.Fixture;

namespace Game.Tests
{
    /// <summary>The planets' bosses and set-pieces, each in its scene as the player's builder makes it (the shared level:
    /// ground from x -20 to 100 with its top at y 0, the player starting at x 0).</summary>
    public class PlatformerBossesTests
    {
        static StatsPlayer PlayerStats => Player.statsPlayer;
        static string SceneName => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

        static void StartScene(string scene, Action loaded = null)
        {
            Fixture.Load(scene);
            // loaded runs straight after the load, before any frame, so it can catch objects that
            // hide themselves once the scene runs.
            loaded?.Invoke();
            EngineHost.Run(1f);
            EngineHost.Touch(960f, 600f);   // a finger on the screen, the game does not pause itself
        }

        /// <summary>Puts the player there (as if it had walked), standing still.</summary>
        static void Put(float x, float y = 1f)
        {
            Player.transform.position = new Vector3(x, y, 0f);
            // The velocity is zeroed so the move carries no old motion, and 0.1 s lets physics and
            // triggers see the new spot.
            Player.rigidbody2D.velocity = Vector2.zero;
            EngineHost.Run(0.1f);
        }

        /// <summary>The player walks with the movement joystick pushed by dx until done, then lets go.</summary>
        static bool Walk(float dx, Func<bool> done, float seconds)
        {
            // Lifting first ends any earlier touch, so the touch below starts a fresh push of the
            // joystick.
            Lift();
            EngineHost.Touch(MoveStick.x + dx, MoveStick.y);
            Until(done, seconds);
            Lift();
            // Returns done as it stands after letting go, so the caller learns whether the goal
            // was reached in time.
            return done();
        }

        static void Jump() => EngineHost.Click(EngineHost.FindPath("JumpButton"));

        /// <summary>Until, with the player standing at that spot unhurt all the while.</summary>
        static bool HoldUntil(Func<bool> done, float seconds, Vector2 hold)
        {
            // Treats a second as 60 frames, so 5 s is at most 300 frames; the loop stops early on
            // the first frame done is true.
            for (int frame = 0; frame < seconds * 60f && !done(); frame++) Frame(hold);
            return done();
        }

        /// <summary>A frame; with hold, the player stands at that spot unhurt all the while.</summary>
        static void Frame(Vector2? hold = null)
        {
            // The player is moved back and healed before every frame, so boss hits land and can be
            // counted but never kill or move him.
            if (hold is Vector2 spot)
            {
                Player.transform.position = spot;
                PlayerStats.RestoreHealth();
            }
            EngineHost.Frame();
        }

        static Animator Body(Component boss) => boss.transform.Find("Body").GetComponent<Animator>();
        /// <summary>
        /// Returns the first named state that the body's base layer is in, or null if it is in none
        /// of them. Callers treat a change from null to a name as the start of an attack.
        /// </summary>
        static string State(Component boss, params string[] states) => states.FirstOrDefault(Body(boss).GetCurrentAnimatorStateInfo(0).IsName);
        static StatsSystem Stats(Component boss) => boss.GetComponent<StatsSystem>();
        /// <summary>The pool's drones out and not shot down (a downed one takes its death effect's time to go).</summary>
        static int AliveDrones(string pool) => GameObject.Find(pool).GetComponentsInChildren<EnemyFlyCore>().Count(d => d.IsNowAlive() && !d.IsDied);
        /// <summary>
        /// GameObject.Find only sees active objects, so the bar counts as shown only while it is
        /// active.
        /// </summary>
        static bool BossBarShown => GameObject.Find("BossBar") != null;

        // ---- the lava boss ----

        static LavaBossLogic Lava => UnityEngine.Object.FindObjectOfType<LavaBossLogic>();
        /// <summary>
        /// The three attacks whose starts are counted; any other state reads as null.
        /// </summary>
        static readonly string[] LavaAttacks = { "AttackFire", "AttackLeft", "AttackRight" };

        static void StartLavaFight() => StartScene("LavaPlanet_Boss");   // the player comes in where the fight starts

        [Fact]
        public void TheLavaBossFightStartsAsThePlayerComesAndItsHandsSlamCrystalsStonesAndDronesAtHim()
        {
            StartLavaFight();
            // After 1.5 s the fight is on: the bar shows and the camera has zoomed out to 13.5.
            EngineHost.Run(1.5f);
            Assert.True(BossBarShown);
            Assert.Equal(13.5f, Camera.main.orthographicSize, 1);

            // the player waits out of the fire's reach and steps in front of the boss as a hand comes down
            var hits = new List<float>();
            PlayerStats.OnTakeDamage += hit => hits.Add(hit.damageTaken);
            bool crystals = false, stone = false;
            // Up to six slams, stopping once both kinds have been seen: a left-hand slam raises
            // crystals and a right-hand one sends a stone.
            for (int slam = 0; slam < 6 && !(crystals && stone); slam++)
            {
                // At x -3 the player waits out of the fire, up to 30 s for either hand attack.
                Assert.True(HoldUntil(() => State(Lava, "AttackLeft", "AttackRight") != null, 30f, new Vector2(-3f, 1f)));
                bool left = State(Lava, "AttackLeft") != null;
                // Stepping to x 12 as the hand comes down, he must be hit for 40 within just over
                // a second and pushed left at 20.
                Put(12f);
                PlayerStats.RestoreHealth();
                hits.Clear();
                Assert.True(Until(() => hits.Contains(40f), 1.05f));   // 40 % of the player's health
                Assert.Equal(-20f, Player.rigidbody2D.velocity.x, 3);   // and a push
                EngineHost.Run(1f);
                var crystalsUp = UnityEngine.Object.FindObjectsOfType<EmergingCrystal>().Where(c => c.IsNowAlive()).ToArray();
                if (left)
                {
                    crystals = true;
                    Assert.InRange(crystalsUp.Length, 1, 3);
                    Assert.All(crystalsUp, c => Assert.Equal(0f, c.transform.position.y, 3));   // out of the ground
                }
                else
                {
                    Assert.True(Until(() => UnityEngine.Object.FindObjectOfType<RollingStoneAttack>() != null, 1f));
                    var rolling = UnityEngine.Object.FindObjectOfType<RollingStoneAttack>();
                    stone = true;
                    // The stone's x is taken and compared 0.5 s later, by which time it must have
                    // moved more than 2 to the left.
                    float x = rolling.transform.position.x;
                    EngineHost.Run(0.5f);
                    Assert.True(rolling.transform.position.x < x - 2f, "the stone rolls at the player");
                }
            }
            Assert.True(crystals && stone);
            Assert.True(AliveDrones("Drones") > 0);
        }

        [Fact]
        public void FromTheTubeTheLavaBossOnlyBreathesFireAndOnThePlatformItsRightHandBringsStalactites()
        {
            StartLavaFight();
            var fire = Lava.transform.Find("Fire").GetComponent<ParticleSystem>();
            int fires = 0;
            string last = null;
            // For 20 s with the player at x -8 in the tube, every attack that starts must be the
            // fire, and at least two do.
            for (int frame = 0; frame < 60 * 20; frame++)
            {
                Frame(new Vector2(-8f, 1f));
                string state = State(Lava, LavaAttacks);
                // A start is a frame whose state differs from the last one and is not null, so a
                // long attack counts once.
                if (state != last && state != null) { Assert.Equal("AttackFire", state); fires++; }
                last = state;
            }
            Assert.True(fires >= 2);

            // out in front of it the fire burns
            Assert.True(Until(() => fire.isPlaying, 10f));
            // At x 10, in front of the boss, a second of fire takes his health below 100.
            Put(10f);
            PlayerStats.RestoreHealth();
            EngineHost.Run(1f);
            Assert.True(PlayerStats.CurrentHealth < 100f);

            var stalactites = GameObject.Find("FallOfStalactites").GetComponent<ParticleSystem>();
            // On the platform at (2, 6) the right hand is awaited for up to 60 s, then the
            // avalanche within 1.1 s and the falling stalactites within 1.5 s more; no stone rolls
            // there.
            Assert.True(HoldUntil(() => State(Lava, "AttackRight") != null, 60f, new Vector2(2f, 6f)));
            var avalanche = GameObject.Find("AvalancheStalactites").GetComponent<ParticleSystem>();
            Assert.True(HoldUntil(() => avalanche.isPlaying, 1.1f, new Vector2(2f, 6f)));   // as the hand comes down
            Assert.True(HoldUntil(() => stalactites.isPlaying, 1.5f, new Vector2(2f, 6f)));   // then they fall
            Assert.Null(UnityEngine.Object.FindObjectOfType<RollingStoneAttack>());
        }

        [Fact]
        public void AfterARightHandSlamTheLavaBossWaitsBeforeItsNextAttack()
        {
            StartLavaFight();
            var starts = new List<(float time, string attack)>();
            string last = null;
            // 90 s on the platform, recording each attack's start time.
            for (int frame = 0; frame < 60 * 90; frame++)
            {
                Frame(new Vector2(2f, 6f));
                string state = State(Lava, LavaAttacks);
                if (state != last && state != null) starts.Add((Time.time, state));
                last = state;
            }
            // Pairs each start with the next one and keeps the gaps after right-hand slams. A slam
            // at 10 s followed by an attack at 13 s gives a gap of 3, which is inside both bounds
            // checked below.
            var afterRight = starts.Zip(starts.Skip(1), (a, b) => (a.attack, gap: b.time - a.time)).Where(p => p.attack == "AttackRight").ToArray();
            Assert.Contains(afterRight, p => p.gap < 4f);   // the quick follow-up ...
            Assert.All(afterRight, p => Assert.True(p.gap > 2.4f, $"next attack {p.gap} s after the slam"));   // ... 1.5 s after it ends
        }

        [Fact]
        public void HeavyDamageDrivesTheLavaBossBackThenItComesForwardAgain()
        {
            StartLavaFight();
            var tube = new Vector2(-8f, 1f);
            // Waits for a fire attack to begin and then end, so the damage lands between attacks.
            Assert.True(HoldUntil(() => State(Lava, "AttackFire") != null, 5f, tube));
            Assert.True(HoldUntil(() => State(Lava, "AttackFire") == null, 5f, tube));
            Stats(Lava).TakeDamagePercent(0.03f);   // as its attack ends: under 5 % of its health, it stands
            // With a done that is never true, HoldUntil just holds the player for the full 0.4 s.
            HoldUntil(() => false, 0.4f, tube);
            // A single 3 % hit leaves the boss standing at x 20.
            Assert.Equal(20f, Lava.transform.position.x, 3);
            Stats(Lava).TakeDamagePercent(0.03f);   // more than 5 % in a row
            float farthest = 20f, nearest = 20f;
            // 30 s of tracking the farthest and nearest x it reaches.
            for (int frame = 0; frame < 60 * 30; frame++)
            {
                Frame(tube);
                farthest = Mathf.Max(farthest, Lava.transform.position.x);
                nearest = Mathf.Min(nearest, Lava.transform.position.x);
            }
            Assert.InRange(farthest, 20.9f, 24.1f);   // back (at most to the end of its area) until its next attack
            Assert.InRange(nearest, 13.9f, 14f);   // then forward to its start
        }

        [Fact]
        public void TheLavaBossDeathSavesThePlanetOpensTheWayAndTheFriendsRescueGoesToTheComic()
        {
            StartLavaFight();
            Assert.True(Walk(100f, () => Player.transform.position.x > 5.5f, 2f));   // within a kick of its hands
            EngineHost.Run(1.2f);
            Assert.True(Walk(-100f, () => Player.transform.position.x < -1.5f, 2f));   // out of its fire's reach
            // Shoot runs until the boss dies, for up to 30 s.
            Assert.True(Shoot(100f, 0f, () => Stats(Lava).IsDied, 30f));
            // The death's effects are checked at once, after 1 s and after 5 s more: planet done,
            // way open, crystals down, no stone, bar gone, drones gone, die flag set.
            Assert.True(SaveManager.IsPlanetDone(FenveFen.Scenes.LavaPlanet_Boss));
            Assert.Null(GameObject.Find("BlockWay"));   // the way to the friend is open
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<EmergingCrystal>(), c => c.IsNowAlive());
            EngineHost.Run(1f);
            Assert.Null(UnityEngine.Object.FindObjectOfType<RollingStoneAttack>());
            Assert.False(BossBarShown);
            EngineHost.Run(5f);
            Assert.Null(GameObject.Find("Drones"));
            Assert.True(Body(Lava).GetBool("IsDie"));

            Assert.True(Walk(100f, () => SceneName == "LavaPlanet_FinalComic", 8f));   // to the friend, the stick held into the comic
            Assert.Equal(1f, Time.timeScale);   // which runs
        }

        // ---- the stone boss ----

        static StoneBossLogic Stone => UnityEngine.Object.FindObjectOfType<StoneBossLogic>();
        static ConveyorLogic Conveyor => UnityEngine.Object.FindObjectOfType<ConveyorLogic>();
        /// <summary>
        /// Reads the attack joystick's private halfAngle through Field. The fights set it to 50 and
        /// the player's death brings it back to 25.
        /// </summary>
        static float HalfAngle => Field<float>(PlatformerUI.Instance.attackJoystick, "halfAngle");
        /// <summary>
        /// The spot on the conveyor where the player is pinned during the stone fight.
        /// </summary>
        static readonly Vector2 OnConveyor = new Vector2(3f, 1.5f);

        [Fact]
        public void TheStoneBossSendsDronesAndTurnsItsConveyorSawHeadAndTopPlatformAttacksOnThePlayer()
        {
            StartScene("StonePlanet_Boss");
            // Putting the player at x -2 starts the fight.
            Put(-2f);
            Assert.True(BossBarShown);
            Assert.Equal(50f, HalfAngle);
            HoldUntil(() => false, 3.6f, OnConveyor);   // (the camera turns back from ahead of the player the conveyor carried on)
            Assert.Equal(18f, Camera.main.orthographicSize, 1);   // the first sight of it
            Assert.True(AliveDrones("Drones") >= 2);

            // the conveyor runs at the saw for 4 s, then the head and the saw strike in turn
            Assert.Equal(-7f, Conveyor.GetSpeed());
            Assert.True(Stone.transform.Find("Saw/Cutter").GetComponent<ParticleSystem>().isPlaying);
            // 2 s later the conveyor runs the other way, at 2.
            HoldUntil(() => false, 2f, OnConveyor);
            Assert.Equal(2f, Conveyor.GetSpeed());
            var attacks = new List<string>();
            string last = null;
            // 15 s on the conveyor gives exactly Attack2Def and then Attack1Def, with no
            // AttackTopPlatform while the player is not up there.
            for (int frame = 0; frame < 60 * 15; frame++)
            {
                Frame(OnConveyor);
                string state = State(Stone, "Attack1Def", "Attack2Def", "AttackTopPlatform");
                if (state != last && state != null) attacks.Add(state);
                last = state;
            }
            Assert.Equal(new[] { "Attack2Def", "Attack1Def" }, attacks);
            Assert.Equal(11f, Camera.main.orthographicSize, 1);
        }

        [Fact]
        public void TouchingTheStoneBossThrowsThePlayerBackAndKillsAnEnemy()
        {
            StartScene("StonePlanet_Boss");
            Put(-2f);
            EngineHost.Run(1f);
            Put(-7.9f);   // against its saw
            // The throw-back state has started by the end of Put's 0.1 s.
            Assert.NotNull(State(Stone, "ThrovPlayerBack"));
            EngineHost.Run(0.45f);
            // 0.45 s later the player is stunned and flying right at 25 and up at between 11 and
            // 12.
            Assert.True(Player.IsStunned);
            Assert.Equal(25f, Player.rigidbody2D.velocity.x);   // thrown away from it
            Assert.InRange(Player.rigidbody2D.velocity.y, 11f, 12f);

            var drone = GameObject.Find("Drones").GetComponentsInChildren<EnemyFlyCore>().First(d => d.IsNowAlive());
            // A live drone moved onto the boss is dead within 0.1 s.
            drone.transform.position = Stone.transform.position;
            EngineHost.Run(0.1f);
            Assert.True(drone.IsDied);
        }

        [Fact]
        public void TheBarrelKnockedDownKillsTheStoneBossAndTheFinalComicFollows()
        {
            StartScene("StonePlanet_Boss");
            Assert.True(Walk(100f, () => Player.transform.position.x > 4f, 1f));   // out from under the platform
            EngineHost.Touch(210f, 140f);   // then left, with a double jump up onto it
            Jump();
            EngineHost.Run(0.35f);
            Jump();
            Assert.True(Until(() => State(Stone, "AttackTopPlatform") != null, 2f));   // behind the console
            Assert.True(Until(() => Stats(Stone).IsDied, 3f));   // on to the barrel at its end
            Assert.True(SaveManager.IsPlanetDone(FenveFen.Scenes.StonePlanet_Boss));
            // With the boss dead, the pool stops spawning, the conveyor stops, the saw is gone and
            // the player loses his buttons until the comic loads 4 s later.
            Assert.False(UnityEngine.Object.FindObjectOfType<PoolManager>().isSpawned);
            Assert.Equal(0f, Conveyor.GetSpeed());
            Assert.Null(GameObject.Find("Saw"));
            Assert.False(PlatformerUI.Instance.playerHasControllButtons);
            EngineHost.Run(4f);
            Assert.Equal("StonePlanet_FinalComic", SceneName);
        }

        [Fact]
        public void ThePlayersDeathStopsTheStoneBossFightUntilHeComesBack()
        {
            StartScene("StonePlanet_Boss");
            Put(-2f);
            EngineHost.Run(3f);
            // Killing the player 3 s into the fight turns it off 2 s later: camera back to 7,
            // joystick half angle 25, bar hidden.
            PlayerStats.TakeDamagePercent(1f);
            EngineHost.Run(2f);
            Assert.Equal(7f, Camera.main.orthographicSize, 1);
            Assert.Equal(25f, HalfAngle);
            Assert.False(BossBarShown);
            int drones = AliveDrones("Drones");
            EngineHost.Run(6f);
            Assert.True(AliveDrones("Drones") <= drones);   // no new wave

            // Coming back to x -2 starts it again, and a new wave comes within 6 s.
            Put(-2f);
            Assert.True(BossBarShown);
            Assert.True(Until(() => AliveDrones("Drones") > drones, 6f));
        }
        // ---- the ice boss ----

        static BrainBigBoss Brain => UnityEngine.Object.FindObjectOfType<BrainBigBoss>();
        /// <summary>
        /// The spot at x -10 where the player is held while the brain works its computers.
        /// </summary>
        static readonly Vector2 BehindTheComputers = new Vector2(-10f, 1f);

        [Fact]
        public void TheBrainWalksToEachComputerWhichFillsAndFiresAndWithAllActiveThePlayerIsKilled()
        {
            StartScene("IcePlanet_BunkerBoss");
            // Passing x 5 starts the fight, then the player is moved to x -10.
            Put(5f);
            Put(BehindTheComputers.x);
            List<BigBossComputer> computers = Brain.computers;
            // The first computer turns active within 5 s, with the brain standing between x 10 and
            // 13 and the computer's scan running.
            Assert.True(HoldUntil(() => computers[0].isActive, 5f, BehindTheComputers));
            Assert.InRange(Brain.transform.position.x, 10f, 13f);   // it walked there
            Assert.True(computers[0].GetComponentInChildren<BigBossWeaponController>().scanParticle.isPlaying);
            Assert.True(HoldUntil(() => AliveDrones("Drones") > 0, 3f, BehindTheComputers));

            // The computer's flask fills as its health rises; only once it is full is its collider
            // on.
            StatsSystem flask = computers[0].statsSystem;
            Assert.True(HoldUntil(() => flask.CurrentHealthPercent() == 1f, 5f, BehindTheComputers));
            Assert.True(flask.GetComponent<BoxCollider2D>().enabled);   // full, it can be shot
            ParticleSystem shots = computers[0].GetComponentInChildren<BigBossWeaponController>().weaponParticle;
            // Once full, the computer fires within 1.1 s while the last weapon stays silent.
            Assert.True(HoldUntil(() => shots.isPlaying, 1.1f, BehindTheComputers));
            Assert.False(GameObject.Find("LastWeapon/Shots").GetComponent<ParticleSystem>().isPlaying);

            // Up to 40 s for every computer to turn active; the player is then killed by a hard
            // move within 8 s and the last weapon fires.
            Assert.True(HoldUntil(() => computers.All(c => c.isActive), 40f, BehindTheComputers));
            bool hardKilled = false;
            // OnDied records whether the death was a hard move at the moment it happens.
            PlayerStats.OnDied += _ => hardKilled = PlayerStats.IsHardMove();
            Assert.True(Until(() => hardKilled, 8f));
            Assert.True(GameObject.Find("LastWeapon/Shots").GetComponent<ParticleSystem>().isPlaying);
        }

        [Fact]
        public void AFullComputerShotEmptyStopsFiring()
        {
            StartScene("IcePlanet_BunkerBoss");
            Put(5f);
            BigBossComputer computer = Brain.computers[0];
            // 12 s covers the walk to the computer and the flask's filling.
            Assert.True(HoldUntil(() => computer.statsSystem.CurrentHealthPercent() == 1f, 12f, BehindTheComputers));
            // Emptying a full flask turns the computer and its collider off at once; 1.1 s later
            // it no longer fires.
            computer.statsSystem.TakeDamagePercent(1f);
            Assert.False(computer.isActive);
            Assert.False(computer.statsSystem.GetComponent<BoxCollider2D>().enabled);
            EngineHost.Run(1.1f);
            Assert.False(computer.GetComponentInChildren<BigBossWeaponController>().weaponParticle.isPlaying);
        }

        [Fact]
        public void TheBrainsDeathStopsItsComputersDropsTheFriendAndTheRescueGoesToTheComic()
        {
            StartScene("IcePlanet_BunkerBoss");
            Assert.True(Walk(100f, () => Player.transform.position.x > Brain.transform.position.x - 4f, 4f));   // within a kick of it
            // Waits for an active computer and a drone, so the death has something to stop.
            Assert.True(Until(() => Brain.computers[0].isActive && AliveDrones("Drones") > 0, 5f));
            Assert.True(Shoot(100f, 0f, () => Stats(Brain).IsDied, 15f));
            Assert.True(Walk(-100f, () => Player.transform.position.x < 11f, 1f));   // from under the friend's platform
            Assert.True(Body(Brain).GetBool("IsDie"));
            // Every computer dies with the brain and no drone stays alive.
            Assert.All(Brain.computers, c => Assert.True(c.statsSystem.IsDied));
            Assert.Equal(0, AliveDrones("Drones"));
            Assert.False(PlayerStats.IsDied);
            Transform platform = GameObject.Find("FallPlatform").transform;
            Assert.True(Until(() => platform.position.y < 29f, 5f));   // the camera on the friend, the platform falls
            Assert.True(GameObject.Find("Sparks").GetComponent<ParticleSystem>().isPlaying);
            EngineHost.Run(2f);
            // 2 s later the platform has landed at y 0.
            Assert.Equal(0f, platform.position.y, 3);

            // At x 14, by the friend, a second later the planet is marked done and the comic is
            // loaded.
            Put(14f);
            EngineHost.Run(1f);
            Assert.True(SaveManager.IsPlanetDone(FenveFen.Scenes.IcePlanet_BunkerBoss));
            Assert.Equal("IcePlanet_FinalComic", SceneName);
        }

        // ---- the water boss ----

        static BossSpruteLogic Sprute => UnityEngine.Object.FindObjectOfType<BossSpruteLogic>();

        static void StartWaterFight()
        {
            StartScene("WaterPlanet_Boss");
            PlayerStats.SetMaxHealth(1000f);   // it strikes hard: the player lives through the test
            Put(-3f);
        }

        /// <summary>
        /// Each hit's damage is added to the returned list for the rest of the test.
        /// </summary>
        static List<float> Hits()
        {
            var hits = new List<float>();
            PlayerStats.OnTakeDamage += hit => hits.Add(hit.damageTaken);
            return hits;
        }

        [Fact]
        public void TheWaterBossShutsThePlayerInAndStrikesAroundItAndInFront()
        {
            StartScene("WaterPlanet_Boss");
            PlayerStats.SetMaxHealth(1000f);
            var hits = Hits();
            Transform platform = GameObject.Find("SmallPlatform1").transform;
            Put(-3f);
            Assert.True(BossBarShown);
            // The first hit lands within 1.5 s and is worth 45 to 110 of the raised 1000 health,
            // pushing the player right at more than 10.
            Assert.True(Until(() => hits.Count > 0, 1.5f));   // its circle attack reaches far to the right
            Assert.InRange(hits[0], 45f, 110f);
            Assert.True(Player.rigidbody2D.velocity.x > 10f);
            Assert.Equal(9f, GameObject.Find("TopDoor").transform.position.y, 3);   // the way back shut
            Assert.NotEqual(12f, platform.position.x);   // the small platforms go

            // After its attack ends, the player is healed and moved 4 right of the boss, which
            // starts BasicAttack within Put's 0.1 s, hits within 1.1 s and throws him at (14, 9).
            EngineHost.Run(1.3f);
            PlayerStats.RestoreHealth();
            hits.Clear();
            Put(Sprute.transform.position.x + 4f);   // in its reach
            Assert.NotNull(State(Sprute, "BasicAttack"));
            Assert.True(Until(() => hits.Count > 0, 1.1f));
            Assert.Equal(new Vector2(14f, 9f), Player.rigidbody2D.velocity);
        }

        [Fact]
        public void TheWaterBossHurtRetreatsBehindItsShieldWithLightningDronesAndLowOpensItsDoorToThePortal()
        {
            StartWaterFight();
            var outOfReach = new Vector2(3.5f, 1f);   // out of its reach
            HoldUntil(() => false, 2.5f, outOfReach);   // its first attack over
            // 10 % damage sends it back: within 5 s its child circle collider is enabled.
            Stats(Sprute).TakeDamagePercent(0.1f);
            Assert.True(HoldUntil(() => Sprute.GetComponentInChildren<CircleCollider2D>().enabled, 5f, outOfReach));
            Assert.InRange(Sprute.transform.position.x, -14.2f, -14f);   // back at the end of its area, in its shield
            Assert.True(Body(Sprute).GetBool("IsShield"));
            // With the shield up, a 100 hit does nothing.
            Assert.Equal(0f, Stats(Sprute).TakeDamage(100f));
            // The shield drops within 4.1 s, leaving at least three lightning drones and the
            // bottom door still shut at y 3.
            Assert.True(HoldUntil(() => !Body(Sprute).GetBool("IsShield"), 4.1f, outOfReach));
            Assert.True(AliveDrones("LightningDrones") >= 3);
            Assert.Equal(3f, GameObject.Find("BottomDoor").transform.position.y, 3);   // shut

            HoldUntil(() => false, 4.5f, outOfReach);   // 8 s after it last went back, between two attacks
            Stats(Sprute).TakeDamagePercent(0.25f);   // under 70 %: the door to the portal opens behind it
            Assert.True(HoldUntil(() => Body(Sprute).GetBool("IsShield"), 5f, outOfReach));
            // The door rises to 9 within a second.
            EngineHost.Run(1f);
            Assert.Equal(9f, GameObject.Find("BottomDoor").transform.position.y, 3);
            EngineHost.Run(4f);
            Assert.True(Body(Sprute).GetBool("IsShield"));   // until the player goes through the portal
            // Putting the player at x -20 takes him through the portal; 1.2 s later the shield is
            // down, and from x 2 the boss moves more than 2 to the right in 0.5 s.
            Put(-20f);
            EngineHost.Run(1.2f);
            Assert.False(Body(Sprute).GetBool("IsShield"));
            Put(2f);
            float x = Sprute.transform.position.x;
            EngineHost.Run(0.5f);
            Assert.True(Sprute.transform.position.x > x + 2f, "it chases the player");
        }

        [Fact]
        public void TheWaterBossHoldsStillWhileTheMovingRoomCarriesThePlayerOff()
        {
            StartWaterFight();
            HoldUntil(() => false, 2.5f, new Vector2(3.5f, 1f));
            var room = GameObject.Find("MovableRoom").GetComponent<WaterPlanetMoovableRoom>();
            Put(8f);   // into the room: a swipe to the right sends it
            Assert.True(GameObject.Find("SwipeHint").activeSelf);
            // A 300 swipe to the right sends the room at once.
            Swipe(300f, 0f);
            Assert.True(room.isMoovingNow);
            int attacks = 0;
            // Counts starts of SecondAttack, a change from null to set, while the room moves. The
            // room is checked again after each frame, so the frame it stops on is not counted.
            for (string last = State(Sprute, "SecondAttack"); room.isMoovingNow; last = State(Sprute, "SecondAttack"))
            {
                Frame();
                if (room.isMoovingNow && last == null && State(Sprute, "SecondAttack") != null) attacks++;
            }
            Assert.Equal(0, attacks);   // none all the way (3.5 s)
            // The room stops at x 22 with the player between x 20 and 24.
            Assert.Equal(22f, room.transform.position.x, 2);
            Assert.InRange(Player.transform.position.x, 20f, 24f);   // he rode along on its floor
            Assert.NotNull(State(Sprute, "SecondAttack"));   // and once there, again
        }

        [Fact]
        public void TheWaterBossDeathBringsDownTheFriendsRoomAndTheRescueGoesToTheFinalScene()
        {
            StartScene("WaterPlanet_Boss");
            Assert.True(Shoot(-100f, 0f, () => Stats(Sprute).IsDied, 15f));   // from where he comes in: before its fight, its bar hidden
            Assert.True(SaveManager.IsPlanetDone(FenveFen.Scenes.WaterPlanet_Boss));
            Transform room = GameObject.Find("FinalRoom").transform;
            // After 3.2 s the bar and buttons are gone and the room is coming down below 14; 5 s
            // later it is at y 1 and the buttons are back.
            EngineHost.Run(3.2f);
            Assert.False(BossBarShown);
            Assert.False(PlatformerUI.Instance.playerHasControllButtons);
            Assert.True(room.position.y < 14f);   // it comes down
            EngineHost.Run(5f);
            Assert.Equal(1f, room.position.y, 3);
            Assert.True(PlatformerUI.Instance.playerHasControllButtons);
            // At (26, 2), inside the room, the final scene loads within a second.
            Put(26f, 2f);
            EngineHost.Run(1f);
            Assert.Equal("WaterPlanet_Final", SceneName);
        }

        // ---- the jungle boss ----

        static BossUterusController Uterus;
        static bool InAir => Body(Uterus).GetBool("InAir");
        /// <summary>
        /// Only eggs still alive in the CleshEggs pool count as laid.
        /// </summary>
        static CleshEgg[] LaidEggs => GameObject.Find("CleshEggs").GetComponentsInChildren<CleshEgg>().Where(e => e.IsNowAlive()).ToArray();

        static void StartJungleFight()
        {
            StartScene("JunglePlanet_BossFight", () => Uterus = UnityEngine.Object.FindObjectOfType<BossUterusController>());   // before it hides
            Assert.False(Uterus.gameObject.activeSelf);   // hidden until the fight
            // Putting the player at x 6 starts the fight, and the boss shows within 3.1 s.
            Put(6f);
            EngineHost.Run(3.1f);
            Assert.True(Uterus.gameObject.activeSelf);
        }

        [Fact]
        public void TheJungleBossComesDownToLayItsEggsThenWalksAtThePlayerAndStrikes()
        {
            StartJungleFight();
            Assert.True(BossBarShown);
            Assert.Equal(50f, HalfAngle);
            Assert.Equal(1, PlayerStats.GetCurrSpawnID());   // the fight's spawn point
            // Within 5 s it has laid an egg and is on the ground with gravity 2; the laid eggs do
            // not spawn on collision.
            Assert.True(HoldUntil(() => LaidEggs.Length > 0, 5f, new Vector2(2f, 1f)));
            Assert.False(InAir);   // it came down to the ground
            Assert.Equal(2f, Uterus.GetComponent<Rigidbody2D>().gravityScale);
            Assert.All(LaidEggs, e => Assert.False(e.spawnOnCollision));
            // 2.5 s later one to three eggs remain and the middle pylon sits at PylonPoint0's
            // height.
            EngineHost.Run(2.5f);
            Assert.InRange(LaidEggs.Length, 1, 3);
            float firstPoint = GameObject.Find("PylonPoint0").transform.position.y;
            Assert.True(Mathf.Abs(GameObject.Find("Pylon").transform.position.y - firstPoint) < 0.01f);   // the middle pylon came up a point

            var hits = Hits();
            float x = Uterus.transform.position.x;
            Assert.True(HoldUntil(() => hits.Count > 0, 8f, new Vector2(14f, 1f)));   // it walks at him and strikes
            Assert.True(Uterus.transform.position.x < x - 2f);
            // Its strike does exactly 15.
            Assert.Equal(15f, hits[0], 3);
            Assert.NotNull(State(Uterus, "BasicAttackTrig"));

            float laying = Time.time;   // and it goes on laying, past the pool's three eggs, each time done in under 3 s
            for (int frame = 0; frame < 60 * 25; frame++)
            {
                EngineHost.Frame();
                // laying keeps the time of the last frame outside the egg phase, so the difference
                // is how long the current phase has run.
                if (!Body(Uterus).GetBool("IsSpawnEgg")) laying = Time.time;
                Assert.True(Time.time - laying < 3f, "an egg phase that never ends");
            }
            // More than three children in the pool show that eggs were made past its first three.
            Assert.True(GameObject.Find("CleshEggs").transform.childCount > 3);
        }

        [Fact]
        public void HeavyDamageSendsTheJungleBossUpAndLowHealthBringsItDown()
        {
            StartJungleFight();
            Assert.True(HoldUntil(() => LaidEggs.Length > 0, 5f, new Vector2(2f, 1f)));
            EngineHost.Run(2.5f);
            // One 5 % hit leaves it on the ground; a second in a row, 10 % together, sends it up
            // with gravity 0.
            Stats(Uterus).TakeDamagePercent(0.05f);
            Assert.False(InAir);
            Stats(Uterus).TakeDamagePercent(0.05f);   // over 8 % in a row
            Assert.True(InAir);
            Assert.Equal(0f, Uterus.GetComponent<Rigidbody2D>().gravityScale);
            EngineHost.Run(1f);
            Assert.True(Uterus.transform.position.y > 2f, "it flies");

            // A 65 % hit brings it to low health, and it comes down within 5 s.
            Stats(Uterus).TakeDamagePercent(0.65f);
            Assert.True(Body(Uterus).GetBool("IsLowHealth"));
            Assert.True(HoldUntil(() => !InAir, 5f, new Vector2(2f, 1f)));   // down at once to lay eggs
        }

        [Fact]
        public void TheJungleBossDeathDropsTheCocoonAndTheFinalComicFollows()
        {
            StartJungleFight();
            EngineHost.Run(1f);
            // Killed outright: the planet is done at once, the die flag is set within 5 s at x
            // 11.9 to 12, the cocoon falls below 8 a second later and the comic loads 1.5 s after
            // that.
            Stats(Uterus).TakeDamagePercent(1f);
            Assert.True(SaveManager.IsPlanetDone(FenveFen.Scenes.JunglePlanet_BossFight));
            Assert.True(Until(() => Body(Uterus).GetBool("IsDieBool"), 5f));
            Assert.InRange(Uterus.transform.position.x, 11.9f, 12f);   // it went to its place to die
            EngineHost.Run(1f);
            Assert.True(GameObject.Find("Cocoon").transform.position.y < 8f);   // the cocoon falls
            Assert.Equal("JunglePlanet_BossFight", SceneName);
            EngineHost.Run(1.5f);
            Assert.Equal("JunglePlanet_FinalComic", SceneName);
        }

        // ---- the ice planet's turret ----

        /// <summary>Shoots down each of the pool's drones 0.6 s after it comes, until done; the number downed (by the
        /// test or otherwise).</summary>
        static int ShootDrones(string pool, Func<bool> done, float seconds)
        {
            // counted keeps the death handler from being added twice; outSince keeps when each
            // live drone was first seen alive.
            var counted = new HashSet<EnemyFlyCore>();
            var outSince = new Dictionary<EnemyFlyCore, float>();
            int downed = 0;
            for (int frame = 0; frame < seconds * 60f && !done(); frame++)
            {
                // Passing true includes inactive children, so drones waiting in the pool are seen
                // as soon as they exist; any without a statsSystem are skipped.
                foreach (var drone in GameObject.Find(pool).GetComponentsInChildren<EnemyFlyCore>(true).Where(d => d.statsSystem != null))
                {
                    // Downs are counted through OnDied, so a drone downed by anything else counts
                    // too.
                    if (counted.Add(drone)) drone.statsSystem.OnDied += _ => downed++;
                    // A drone that is down or gone is forgotten. A live one is recorded on first
                    // sight and killed once it has been seen for over 0.6 s, so a drone first seen
                    // at 10.0 s is killed on the first frame after 10.6 s.
                    if (!drone.IsNowAlive() || drone.IsDied) outSince.Remove(drone);
                    else if (!outSince.TryAdd(drone, Time.time) && Time.time - outSince[drone] > 0.6f) drone.statsSystem.KillSelf();
                }
                EngineHost.Frame();
            }
            return downed;
        }

        /// <summary>
        /// A wall blocks while its box collider is enabled.
        /// </summary>
        static bool Blocked(string wall) => GameObject.Find(wall).GetComponent<BoxCollider2D>().enabled;

        [Fact]
        public void TheTurretDoorOpensOnceBothFlasksAreShotAndLeadsIntoTheTurret()
        {
            StartScene("IcePlanet_Start");
            var cable = GameObject.Find("Cable").GetComponent<SpriteRenderer>();
            Put(79f);   // at the door, the flasks whole
            EngineHost.Run(1f);
            Assert.NotEqual(Color.white, cable.color);   // the cable shows the way to them
            Assert.True(Blocked("WayIn"));
            // From x 70 the first flask alone leaves the way blocked; the second opens it within 5
            // s.
            Put(70f);
            EngineHost.Run(3f);
            GameObject.Find("Flask1").GetComponent<StatsSystem>().TakeDamagePercent(1f);
            EngineHost.Run(2f);
            Assert.True(Blocked("WayIn"));
            GameObject.Find("Flask2").GetComponent<StatsSystem>().TakeDamagePercent(1f);
            Assert.True(Until(() => !Blocked("WayIn"), 5f));
            EngineHost.Run(2f);
            // Back at the door, the turret scene is loaded 3.5 s later.
            Put(79f);
            EngineHost.Run(3.5f);
            Assert.Equal("IcePlanet_Turret", SceneName);
        }

        [Fact]
        public void TheIceTurretAimsWithTheAttackJoystickAndGoesDownWhenItsFiftyDronesAreDown()
        {
            StartScene("IcePlanet_Turret");
            var turret = UnityEngine.Object.FindObjectOfType<TurretControllIce>();
            Lift();
            EngineHost.Touch(AttackStick.x, AttackStick.y + Reach);   // the attack joystick pushed up
            EngineHost.Run(0.5f);
            // Pushing up turns the head to 60 degrees and the turret fires.
            Assert.Equal(60f, turret.transform.Find("Head").localEulerAngles.z, 1);
            Assert.True(turret.GetComponentInChildren<ParticleSystem>().isPlaying);
            Lift();
            // The finger goes back to the middle of the screen, as in StartScene, before the
            // drones are shot.
            EngineHost.Touch(960f, 600f);
            // The turret ends only after exactly 50 drones are down, within 120 s.
            Assert.Equal(50, ShootDrones("Drones", () => turret.isTurredDead, 120f));
            Assert.True(Stats(turret).IsDied);
            Assert.NotNull(GameObject.Find("FinalRocket(Clone)"));
        }

        [Fact]
        public void FromItsCheckpointTheIceTurretIsAlreadyDown()
        {
            StartScene("IcePlanet_Turret");
            // Saving point 1 and restarting: the turret and its drones are gone.
            SaveManager.SetSavedPointOnPlanet("IcePlanet_Turret", 1);
            SaveManager.SaveData();
            Fixture.Restart("IcePlanet_Turret");
            EngineHost.Run(1f);
            Assert.Null(UnityEngine.Object.FindObjectOfType<TurretControllIce>());
            Assert.Null(GameObject.Find("Drones"));
        }

        // ---- the water planet's set-pieces ----

        static void Swipe(float dx, float dy)
        {
            // A press at the screen's middle, one frame, a move by dx and dy held 0.1 s, then a
            // release.
            Lift();
            EngineHost.Touch(960f, 500f);
            EngineHost.Frame();
            EngineHost.Touch(960f + dx, 500f + dy);
            EngineHost.Run(0.1f);
            EngineHost.Release();
            EngineHost.Frame();
        }

        [Fact]
        public void TheShipConsoleOpensTheDoorAndSendsTheHoldUpThenTheElevatorGoesUpWithASwipe()
        {
            StartScene("WaterPlanet_Start");
            Transform door = GameObject.Find("ShipDoor").transform, hold = GameObject.Find("ShipHold").transform;
            Animator crane = hold.GetComponentInChildren<Animator>();
            // At x 64, by the console: the door is open at 7.5 within 2.5 s and the buttons are
            // taken, then the hold moves with its crane off until it is up at 6.25.
            Put(64f);
            EngineHost.Run(2.5f);
            Assert.Equal(7.5f, door.position.y, 2);   // open
            Assert.False(PlatformerUI.Instance.playerHasControllButtons);
            EngineHost.Run(2f);
            Assert.True(hold.GetComponent<WaterPlanetMoovableRoom>().isMoovingNow);
            Assert.False(crane.GetBool("IsEnabled"));
            EngineHost.Run(3.5f);
            Assert.Equal(6.25f, hold.position.y, 3);
            Assert.True(Until(() => crane.GetBool("IsEnabled"), 4f));   // the crane works once up

            Transform elevator = GameObject.Find("Elevator").transform;
            // At x 88 an upward swipe sends the elevator to 8.25 within 3 s.
            Put(88f);
            Swipe(0f, 300f);
            EngineHost.Run(3f);
            Assert.Equal(8.25f, elevator.position.y, 3);
        }

        [Fact]
        public void TheGeneratorSendsTheElevatorPlatformOverAndTheDroneTurretOpensTheFinalDoor()
        {
            StartScene("WaterPlanet_Part2");
            Transform platform = GameObject.Find("ElevatorPlatform").transform;
            Put(34f);
            EngineHost.Run(0.5f);
            Assert.NotNull(GameObject.Find("Spawners"));
            EngineHost.Run(8f);
            // After 8 s the platform is at x 40.52, which is 64 less 23.48.
            Assert.Equal(64f - 23.48f, platform.position.x, 2);
            Assert.Equal(1.75f + 3f, GameObject.Find("PlatformDoor").transform.position.y, 2);   // its door open

            var exceptions = new List<string>();
            // Exceptions logged while the player enters the turret are collected for the check
            // below.
            Action<string, LogType> logged = (text, type) => { if (type == LogType.Exception) exceptions.Add(text); };
            Debug.Logged += logged;
            Put(44f, 2f);   // into the turret
            Debug.Logged -= logged;
            Assert.Empty(exceptions);   // its first drone started before the pool updates it
            // Shooting ends when the final door rises past 8.9, which must take exactly 50 drones.
            Assert.Equal(50, ShootDrones("TurretDrones", () => GameObject.Find("FinalDoor").transform.position.y > 8.9f, 120f));
            Assert.Same(Player.attackSystem, Field<object>(PlatformerUI.Instance, "currentAttackEntity"));   // the joystick is the player's again
        }

        [Fact]
        public void TheBossTurretFiresOnItsOwnUntilTheWaterBossDies()
        {
            StartWaterFight();
            Put(34f, 2f);   // into the turret
            // In the turret the cancel button shows; after 2.5 s the turret fires on its own with
            // drones out.
            Assert.True(GameObject.Find("CancelButton").activeSelf);
            EngineHost.Run(2.5f);
            Assert.True(GameObject.Find("BossTurret/Head/Bullets").GetComponent<ParticleSystem>().isPlaying);
            Assert.True(AliveDrones("TurretDrones") > 0);
            // Killing the boss stops the turret within 0.5 s: drones gone, cancel button gone,
            // bullets stopped.
            Stats(Sprute).TakeDamagePercent(1f);
            EngineHost.Run(0.5f);
            Assert.Equal(0, AliveDrones("TurretDrones"));
            Assert.Null(GameObject.Find("CancelButton"));
            Assert.False(GameObject.Find("BossTurret/Head/Bullets").GetComponent<ParticleSystem>().isPlaying);
        }

        // ---- the lava planet's props ----

        [Fact]
        public void TheLavaValvesPuffBurningSmokeAndTheButtonKnockedDownOpensTheGate()
        {
            StartScene("LavaPlanet_Start");
            var hits = Hits();
            var valve = GameObject.Find("Valve").GetComponent<ParticleSystem>();
            // At x 40 the valve puffs within 5 s, stops within 2 s and starts again within 5 s.
            Assert.True(HoldUntil(() => valve.isPlaying, 5f, new Vector2(40f, 1f)));
            HoldUntil(() => false, 1f, new Vector2(40f, 1f));
            Assert.InRange(hits.Count, 2, 4);   // a tick each 0.3 s in the smoke
            Assert.True(HoldUntil(() => !valve.isPlaying, 2f, new Vector2(40f, 1f)));
            Assert.True(HoldUntil(() => valve.isPlaying, 5f, new Vector2(40f, 1f)));   // and again

            Put(51.2f, 6f);   // against the button on the ledge
            Assert.True(Until(() => GameObject.Find("Gate") == null, 6f));
        }

        [Fact]
        public void TheFactoryCartsGoRoundTheirLoopAndTheCraterGeyserBlowsByTurns()
        {
            StartScene("LavaPlanet_Part2");
            Transform cart = GameObject.Find("Cart1").transform;
            var geyser = GameObject.Find("Crater").GetComponent<AreaEffector2D>();
            var corners = new HashSet<(int, int)>();
            // Counts how often the geyser's effector turns on or off over 15 s; 3 to 6 changes are
            // expected.
            int turns = 0;
            bool on = geyser.enabled;
            for (int frame = 0; frame < 60 * 15; frame++)
            {
                EngineHost.Frame();
                // Rounded cart positions; the four corners of its loop must all be among them.
                corners.Add((Mathf.RoundToInt(cart.position.x), Mathf.RoundToInt(cart.position.y)));
                if (geyser.enabled != on) { turns++; on = geyser.enabled; }
            }
            Assert.Subset(corners, new HashSet<(int, int)> { (20, 1), (30, 1), (30, 8), (20, 8) });
            Assert.InRange(turns, 3, 6);
        }

        // ---- the laser gun from the robot ----

        [Fact]
        public void TheRobotGivesTheLaserGunOnce()
        {
            StartScene("WaterPlanet_Start");
            // Reaching x 6 gets the gun from the robot, equipped at once, and turns off the
            // robot's collider and the gun's sprite.
            Put(6f);
            Assert.True(SaveManager.IsUnlockWeapon(AttackType.LaserGun));
            Assert.Equal(AttackType.LaserGun, SaveManager.GetCurrWeaponID());
            Assert.False(GameObject.Find("Robot").GetComponent<BoxCollider2D>().enabled);
            Assert.False(GameObject.Find("LaserGun").GetComponent<SpriteRenderer>().enabled);

            // After switching back to the machine gun and restarting, the robot stays off and the
            // gun is not given again.
            SaveManager.EquipWeapon(AttackType.MachineGun);
            SaveManager.SaveData();
            Fixture.Restart("WaterPlanet_Start");
            EngineHost.Run(1f);
            Assert.False(GameObject.Find("Robot").GetComponent<BoxCollider2D>().enabled);   // already done
            Put(6f);
            Assert.Equal(AttackType.MachineGun, SaveManager.GetCurrWeaponID());
        }
    }
}
