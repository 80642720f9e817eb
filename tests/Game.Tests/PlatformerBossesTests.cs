using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Platformer;
using Platformer.Enemy;
using Platformer.LevelLogic;
using Platformer.Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The planets' bosses and set-pieces, each in its scene as the player's builder makes it (the shared level:
    /// ground from x -20 to 100 with its top at y 0, the player starting at x 0).</summary>
    public class PlatformerBossesTests
    {
        static PlayerController Player => PlayerController.CurrentPlayer;
        static StatsPlayer PlayerStats => Player.statsPlayer;
        static string SceneName => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

        static void StartScene(string scene)
        {
            Fixture.Load(scene);
            EngineHost.Run(1f);
            EngineHost.Touch(960f, 600f);   // a finger on the screen, the game does not pause itself
        }

        /// <summary>Puts the player there (as if it had walked), standing still.</summary>
        static void Put(float x, float y = 1f)
        {
            Player.transform.position = new Vector3(x, y, 0f);
            Player.rigidbody2D.velocity = Vector2.zero;
            EngineHost.Run(0.1f);
        }

        static bool RunUntil(Func<bool> done, float seconds, Vector2? hold = null)
        {
            for (int frame = 0; frame < seconds * 60f && !done(); frame++) Frame(hold);
            return done();
        }

        /// <summary>A frame; with hold, the player stands at that spot unhurt all the while.</summary>
        static void Frame(Vector2? hold = null)
        {
            if (hold is Vector2 spot)
            {
                Player.transform.position = spot;
                PlayerStats.RestoreHealth();
            }
            EngineHost.Frame();
        }

        static T Field<T>(object target, string name)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
                if (t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly) is FieldInfo f)
                    return (T)f.GetValue(target);
            throw new MissingFieldException(name);
        }

        static Animator Body(Component boss) => boss.transform.Find("Body").GetComponent<Animator>();
        static string State(Component boss, params string[] states) => states.FirstOrDefault(Body(boss).GetCurrentAnimatorStateInfo(0).IsName);
        static StatsSystem Stats(Component boss) => boss.GetComponent<StatsSystem>();
        static int AliveDrones(string pool) => GameObject.Find(pool).GetComponentsInChildren<EnemyFlyCore>().Count(d => d.IsNowAlive());
        static bool BossBarShown => GameObject.Find("BossBar") != null;

        // ---- 1. the lava boss ----

        static LavaBossLogic Lava => UnityEngine.Object.FindObjectOfType<LavaBossLogic>();
        static readonly string[] LavaAttacks = { "AttackFire", "AttackLeft", "AttackRight" };

        static void StartLavaFight()
        {
            StartScene("LavaPlanet_Boss");
            Put(4f);
        }

        [Fact]
        public void TheLavaBossFightStartsAsThePlayerComesAndItsHandsSlamCrystalsStonesAndDronesAtHim()
        {
            StartLavaFight();
            EngineHost.Run(2.5f);
            Assert.True(BossBarShown);
            Assert.Equal(13.5f, Camera.main.orthographicSize, 1);

            // the player waits out of the fire's reach and steps in front of the boss as a hand comes down
            var hits = new List<float>();
            PlayerStats.OnTakeDamage += hit => hits.Add(hit.damageTaken);
            bool crystals = false, stone = false;
            for (int slam = 0; slam < 6 && !(crystals && stone); slam++)
            {
                Assert.True(RunUntil(() => State(Lava, "AttackLeft", "AttackRight") != null, 30f, new Vector2(-3f, 1f)));
                bool left = State(Lava, "AttackLeft") != null;
                Put(12f);
                PlayerStats.RestoreHealth();
                hits.Clear();
                Assert.True(RunUntil(() => hits.Contains(40f), 1.05f));   // 40 % of the player's health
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
                    Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<RollingStoneAttack>() != null, 1f));
                    var rolling = UnityEngine.Object.FindObjectOfType<RollingStoneAttack>();
                    stone = true;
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
            for (int frame = 0; frame < 60 * 20; frame++)
            {
                Frame(new Vector2(-8f, 1f));
                string state = State(Lava, LavaAttacks);
                if (state != last && state != null) { Assert.Equal("AttackFire", state); fires++; }
                last = state;
            }
            Assert.True(fires >= 2);

            // out in front of it the fire burns
            Assert.True(RunUntil(() => fire.isPlaying, 10f));
            Put(10f);
            PlayerStats.RestoreHealth();
            EngineHost.Run(1f);
            Assert.True(PlayerStats.CurrentHealth < 100f);

            var stalactites = GameObject.Find("FallOfStalactites").GetComponent<ParticleSystem>();
            Assert.True(RunUntil(() => State(Lava, "AttackRight") != null, 60f, new Vector2(2f, 6f)));
            var avalanche = GameObject.Find("AvalancheStalactites").GetComponent<ParticleSystem>();
            Assert.True(RunUntil(() => avalanche.isPlaying, 1.1f, new Vector2(2f, 6f)));   // as the hand comes down
            Assert.True(RunUntil(() => stalactites.isPlaying, 1.5f, new Vector2(2f, 6f)));   // then they fall
            Assert.Null(UnityEngine.Object.FindObjectOfType<RollingStoneAttack>());
        }

        [Fact]
        public void AfterARightHandSlamTheLavaBossWaitsBeforeItsNextAttack()
        {
            StartLavaFight();
            var starts = new List<(float time, string attack)>();
            string last = null;
            for (int frame = 0; frame < 60 * 90; frame++)
            {
                Frame(new Vector2(2f, 6f));
                string state = State(Lava, LavaAttacks);
                if (state != last && state != null) starts.Add((Time.time, state));
                last = state;
            }
            var afterRight = starts.Zip(starts.Skip(1), (a, b) => (a.attack, gap: b.time - a.time)).Where(p => p.attack == "AttackRight").ToArray();
            Assert.Contains(afterRight, p => p.gap < 4f);   // the quick follow-up ...
            Assert.All(afterRight, p => Assert.True(p.gap > 2.4f, $"next attack {p.gap} s after the slam"));   // ... 1.5 s after it ends
        }

        [Fact]
        public void HeavyDamageDrivesTheLavaBossBackThenItComesForwardAgain()
        {
            StartLavaFight();
            var tube = new Vector2(-8f, 1f);
            Assert.True(RunUntil(() => State(Lava, "AttackFire") != null, 5f, tube));
            Assert.True(RunUntil(() => State(Lava, "AttackFire") == null, 5f, tube));
            Stats(Lava).TakeDamagePercent(0.03f);   // as its attack ends: under 5 % of its health, it stands
            RunUntil(() => false, 0.4f, tube);
            Assert.Equal(20f, Lava.transform.position.x, 3);
            Stats(Lava).TakeDamagePercent(0.03f);   // more than 5 % in a row
            float farthest = 20f, nearest = 20f;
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
            Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<RollingStoneAttack>() != null && AliveDrones("Drones") > 0, 60f, new Vector2(-3f, 1f)));
            Stats(Lava).TakeDamagePercent(1f);
            Assert.True(SaveManager.IsPlanetDone(FenveFen.Scenes.LavaPlanet_Boss));
            Assert.Null(GameObject.Find("BlockWay"));   // the way to the friend is open
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<EmergingCrystal>(), c => c.IsNowAlive());
            EngineHost.Run(1f);
            Assert.Null(UnityEngine.Object.FindObjectOfType<RollingStoneAttack>());
            Assert.False(BossBarShown);
            EngineHost.Run(5f);
            Assert.Null(GameObject.Find("Drones"));
            Assert.True(Body(Lava).GetBool("IsDie"));

            Put(28f);
            EngineHost.Run(1f);
            Assert.Equal("LavaPlanet_FinalComic", SceneName);
        }

        // ---- 2. the stone boss ----

        static StoneBossLogic Stone => UnityEngine.Object.FindObjectOfType<StoneBossLogic>();
        static ConveyorLogic Conveyor => UnityEngine.Object.FindObjectOfType<ConveyorLogic>();
        static float HalfAngle => Field<float>(PlatformerUI.Instance.attackJoystick, "halfAngle");
        static readonly Vector2 OnConveyor = new Vector2(3f, 1.5f), AtConsole = new Vector2(-1f, 8f);

        [Fact]
        public void TheStoneBossSendsDronesAndTurnsItsConveyorSawHeadAndTopPlatformAttacksOnThePlayer()
        {
            StartScene("StonePlanet_Boss");
            Put(-2f);
            Assert.True(BossBarShown);
            Assert.Equal(50f, HalfAngle);
            RunUntil(() => false, 3.4f, OnConveyor);
            Assert.Equal(18f, Camera.main.orthographicSize, 1);   // the first sight of it
            Assert.True(AliveDrones("Drones") >= 2);

            // the conveyor runs at the saw for 4 s, then the head and the saw strike in turn
            Assert.Equal(-7f, Conveyor.GetSpeed());
            Assert.True(Stone.transform.Find("Saw/Cutter").GetComponent<ParticleSystem>().isPlaying);
            RunUntil(() => false, 2f, OnConveyor);
            Assert.Equal(2f, Conveyor.GetSpeed());
            var attacks = new List<string>();
            string last = null;
            for (int frame = 0; frame < 60 * 15; frame++)
            {
                Frame(OnConveyor);
                string state = State(Stone, "Attack1Def", "Attack2Def", "AttackTopPlatform");
                if (state != last && state != null) attacks.Add(state);
                last = state;
            }
            Assert.Equal(new[] { "Attack2Def", "Attack1Def" }, attacks);
            Assert.Equal(11f, Camera.main.orthographicSize, 1);
            Assert.True(RunUntil(() => State(Stone, "AttackTopPlatform") != null, 10f, AtConsole));   // the player at the console
        }

        [Fact]
        public void TouchingTheStoneBossThrowsThePlayerBackAndKillsAnEnemy()
        {
            StartScene("StonePlanet_Boss");
            Put(-2f);
            EngineHost.Run(1f);
            Put(-7.9f);   // against its saw
            Assert.NotNull(State(Stone, "ThrovPlayerBack"));
            EngineHost.Run(0.45f);
            Assert.True(Player.IsStunned);
            Assert.Equal(25f, Player.rigidbody2D.velocity.x);   // thrown away from it
            Assert.InRange(Player.rigidbody2D.velocity.y, 11f, 12f);

            var drone = GameObject.Find("Drones").GetComponentsInChildren<EnemyFlyCore>().First(d => d.IsNowAlive());
            drone.transform.position = Stone.transform.position;
            EngineHost.Run(0.1f);
            Assert.True(drone.IsDied);
        }

        [Fact]
        public void TheBarrelKnockedDownKillsTheStoneBossAndTheFinalComicFollows()
        {
            StartScene("StonePlanet_Boss");
            Put(-2f);
            Put(-4.3f, 8f);   // at the barrel on the platform's edge
            Assert.True(RunUntil(() => Stats(Stone).IsDied, 5f));
            Assert.True(SaveManager.IsPlanetDone(FenveFen.Scenes.StonePlanet_Boss));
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
            PlayerStats.TakeDamagePercent(1f);
            EngineHost.Run(2f);
            Assert.Equal(7f, Camera.main.orthographicSize, 1);
            Assert.Equal(25f, HalfAngle);
            Assert.False(BossBarShown);
            int drones = AliveDrones("Drones");
            EngineHost.Run(6f);
            Assert.True(AliveDrones("Drones") <= drones);   // no new wave

            Put(-2f);
            Assert.True(BossBarShown);
            Assert.True(RunUntil(() => AliveDrones("Drones") > drones, 6f));
        }
    }
}
