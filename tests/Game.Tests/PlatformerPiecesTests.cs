/*
 * Exercises the shared level pieces by playing them through the engine host in xunit tests. Each
 * test loads a scene with Start, which can continue from a saved checkpoint, and then acts on it.
 * It steers the player with the movement joystick through Walk, or sends weapon hits through
 * Shoot, and advances time with EngineHost.Run, Frame or Until. It then asserts on positions,
 * health, stun, HUD state or the scenes loaded. The player, HUD and active scene name are read
 * through static properties on every access, because loading a scene replaces the objects they
 * point at. Every lookup of a piece must therefore come after the Start that loads its scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GamePlayer;
using Platformer;
using Platformer.Attack;
using Platformer.Background;
using Platformer.LevelLogic;
using Platformer.Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.Fixture;

namespace Game.Tests
{
    /// <summary>The shared level pieces, in the levels that hold them (the ground from x -20 to 100, top at 0; the start at
    /// (0, 1); checkpoints at 30 and 60; the pieces between, the exits at the far end), played by the player's joystick.</summary>
    public class PlatformerPiecesTests
    {
        /// <summary>
        /// A property rather than a cached field, so after a load or restart it follows the player
        /// that now exists.
        /// </summary>
        static StatsPlayer Stats => Player.statsPlayer;
        static PlatformerUI Hud => PlatformerUI.Instance;
        /// <summary>
        /// FindObjectOfType returns the first active instance of that component type, so a test
        /// using it relies on its scene holding exactly the piece it means.
        /// </summary>
        static T Piece<T>() where T : Component => UnityEngine.Object.FindObjectOfType<T>();
        static Transform Find(string path) => EngineHost.FindPath(path).transform;
        /// <summary>
        /// The name of the scene now active, compared against expected names to tell whether an
        /// exit has loaded the next scene yet.
        /// </summary>
        static string Scene => SceneManager.GetActiveScene().name;

        /// <summary>The level started afresh, or continued from that checkpoint.</summary>
        static void Start(string scene, int checkpoint = 0)
        {
            Fixture.Load(scene);
            // Zero means a fresh start; any positive number is a checkpoint index on that scene.
            if (checkpoint > 0)
            {
                // The checkpoint is written and saved before the restart so that the restarted
                // scene reads it and places the player there.
                SaveManager.SetSavedPointOnPlanet(scene, checkpoint);
                SaveManager.SaveData();
                Fixture.Restart(scene);
            }
            // Two seconds of play let the level settle, for example the player landing at its
            // start, before a test acts on it.
            EngineHost.Run(2f);
        }

        /// <summary>Holds the movement joystick that way until the condition holds (at most that long), then lets go.</summary>
        static void Walk(float direction, Func<bool> until, float seconds = 8f)
        {
            // The joystick is pressed Reach away from its centre along x, so a direction of 1
            // walks right and -1 walks left.
            EngineHost.Touch(MoveStick.x + Reach * direction, MoveStick.y);
            // The result of Until is ignored here. A walk whose condition never holds simply stops
            // after the given seconds, and the test's own asserts report what happened.
            Until(until, seconds);
            EngineHost.Release();
            // One frame after letting go, so the released input has been processed before the
            // caller's next step.
            EngineHost.Frame();
        }

        /// <summary>A bullet of the equipped weapon hits the object (the weapon's particle collision).</summary>
        static void Shoot(GameObject target) =>
            Player.attackSystem.GetComponentInChildren<BulletsParticleControll>().gameObject.SendMessage("OnParticleCollision", target);

        // ---- damage zones ----

        [Fact]
        public void ThornsHurtAsThePlayerStepsInOnceAndAgainAfterSteppingOutAndBack()
        {
            // The player starts at x 0 and walks right until the first damage lands.
            Start("JunglePlanet_Cave");
            Walk(1f, () => Stats.CurrentHealth < 100f);
            float hit = 100f - Stats.CurrentHealth;
            // One hit is 20, give or take 10 %, so 18 to 22 passes. Two hits on the first contact
            // would give 36 to 44, which is also accepted.
            Assert.True(hit >= 18f && hit <= 22f || hit >= 36f && hit <= 44f, $"a hit of 20, +-10 %, or doubled: {hit}");
            EngineHost.Run(2f);
            // Two further seconds inside the thorns leave health unchanged, so they hurt only on
            // entering.
            Assert.Equal(100f - hit, Stats.CurrentHealth);   // standing in them
            // Back out past x 7 and in again past x 10, which makes a fresh entry that should hurt
            // once more.
            Walk(-1f, () => Player.transform.position.x < 7f);
            Walk(1f, () => Player.transform.position.x > 10f);
            Assert.True(Stats.CurrentHealth < 100f - hit, "stepping in again hurts again");
        }

        [Fact]
        public void LavaBurnsEachSecondWhileThePlayerStandsInItAndNoMoreOnceOut()
        {
            Start("LavaPlanet_Start");
            // Past x 11.5 the player stands in the lava, and the handler below records the time of
            // each hit taken from then on.
            Walk(1f, () => Player.transform.position.x > 11.5f);
            var hits = new List<float>();
            Stats.OnTakeDamage += h => hits.Add(Time.time);
            // A hit at time t blocks the checks at t + 0.5 (0.5 s is less than 0.8 s), and the
            // check at t + 1.0 hits again. Over 3.05 s that gives three hits, 1 s apart.
            EngineHost.Run(3.05f);
            Assert.Equal(3, hits.Count);   // every 0.5 s asked, at most one hit in 0.8 s
            // Zipping the list with itself shifted by one pairs each hit with the next, giving the
            // gaps between them, each of which must be 1 within two decimals.
            Assert.All(hits.Zip(hits.Skip(1), (a, b) => b - a), gap => Assert.Equal(1f, gap, 2));
            // Past x 15 the player is out of the lava, so the count must stay where it is for the
            // next two seconds.
            Walk(1f, () => Player.transform.position.x > 15f);
            int burnt = hits.Count;
            EngineHost.Run(2f);
            Assert.Equal(burnt, hits.Count);
        }

        [Fact]
        public void TheBrambleHurtsStunsAndThrowsThePlayerBack()
        {
            Start("JunglePlanet_Tree");
            // The rotten log crumbles on the way, so the first damage comes from the bramble
            // beyond it.
            Walk(1f, () => Stats.CurrentHealth < 100f);   // through the rotten log, to the bramble
            Assert.InRange(100f - Stats.CurrentHealth, 9f, 22f);
            Assert.True(Player.IsStunned);
            // A negative x velocity below -5 means the player was thrown left, back the way it
            // came.
            Assert.True(Player.rigidbody2D.velocity.x < -5f, "thrown back");
            EngineHost.Run(1f);
            Assert.False(Player.IsStunned);
            // After a second the stun is over, and the player remains left of x 18, where the
            // bramble threw it.
            Assert.True(Player.transform.position.x < 18f);
        }

        [Fact]
        public void APushTakenWhileTheBrambleStillStunsThePlayerStunsItForItsWholeHalfSecond()
        {
            Start("JunglePlanet_Tree");
            // The bramble's stun lasts 0.5 s from this point.
            Walk(1f, () => Player.IsStunned);   // the bramble's half a second
            // At 0.3 s into the bramble's stun, 0.2 s of it remain.
            EngineHost.Run(0.3f);
            // A new stun of 0.5 s, which should run to 0.8 s after the bramble's hit rather than
            // end with the bramble's at 0.5 s.
            Player.PushInDirection(new Vector2(-5f, 5f), 0.5f);   // as the water boss's platform pushes
            EngineHost.Run(0.4f);
            // At 0.7 s the bramble's stun alone would already be over, so still being stunned
            // shows the push's full half second counts.
            Assert.True(Player.IsStunned);
            // The push's stun ends at 0.8 s, which falls inside the 0.15 s window that runs up to
            // 0.85 s.
            Assert.True(Until(() => !Player.IsStunned, 0.15f));
        }

        // ---- the kill zone ----

        static GameObject Body(string name, string tag, float x, float y)
        {
            // The tag decides how the kill zone treats the body. The collider and dynamic
            // rigidbody make it fall under gravity and enter trigger zones.
            var go = new GameObject(name) { tag = tag };
            go.transform.position = new Vector3(x, y, 0f);
            go.AddComponent<BoxCollider2D>();
            go.AddComponent<Rigidbody2D>();
            return go;
        }

        [Fact]
        public void AnEnemyAndDebrisFallingOutOfTheLevelAreKilledOrRemoved()
        {
            Start("JunglePlanet_Cave");
            // At x -25 to -28 the bodies start left of the ground's end at -20, so they fall out
            // of the level.
            StatsSystem enemy = Body("Enemy", "Enemy", -25f, 2f).AddComponent<StatsSystem>();
            // Keeping the object after death leaves IsDied readable for the assert.
            enemy.destroyOnDie = false;
            StatsSystem wreck = Body("Wreck", "DestroedEntity", -26f, 2f).AddComponent<StatsSystem>();
            wreck.destroyOnDie = false;
            // The debris has no StatsSystem, so it can only be removed; the untagged body is the
            // control.
            GameObject debris = Body("Debris", "DestroedEntity", -27f, 2f), other = Body("Other", "Untagged", -28f, 2f);
            EngineHost.Run(2f);
            Assert.True(enemy.IsDied && wreck.IsDied);
            // A destroyed Unity object converts to false, so this asserts the debris was
            // destroyed.
            Assert.False(debris);
            Assert.True(other, "only what the zone knows is taken");
            Assert.False(Stats.IsDied);
        }

        // ---- loot boxes and breakable walls ----

        [Fact]
        public void ALootBoxKickedAgainstItsRockBreaksAtTheThirdKickIntoPiecesAndLoot()
        {
            Start("JunglePlanet_Cave");
            // The level's single loot box, found before walking so its state can be read as the
            // kicks land.
            var box = Piece<BoxController>();
            int kicks = 0;
            bool kicking = false;
            Walk(1f, () =>
            {
                // Only a change from not stunned to stunned counts, so a stun lasting several
                // frames counts as one kick.
                if (Player.IsStunned && !kicking) kicks++;   // each kick stuns the player for a moment
                // Keeps this frame's stun state for the comparison on the next frame.
                kicking = Player.IsStunned;
                return box.IsDied;
            }, 10f);
            Assert.True(box.IsDied);
            Assert.Equal(3, kicks);
            // After breaking, both the box's sprite and its collider are switched off.
            Assert.False(box.GetComponent<SpriteRenderer>().enabled || box.GetComponent<Collider2D>().enabled);
            Assert.True(box.GetComponent<Rigidbody2D>().isKinematic);
            // The box's own children are its pieces, and at least one of them must be active and
            // moving.
            Assert.Contains(box.transform.Cast<Transform>(), piece => piece.gameObject.activeSelf && piece.GetComponent<Rigidbody2D>().velocity != Vector2.zero);
            Assert.Equal(1, Find("Drop in world").childCount);   // its loot (picked up at once where it stands)
        }

        [Fact]
        public void TheWallsFallOnlyToTheHowitzerTheFirstTakingTheNextAndOpeningTheWay()
        {
            Start("StonePlanet_Underground");
            Walk(1f, () => Player.transform.position.x > 9f);
            // Both walls are read after the walk to x 9, where the first one stands ahead of the
            // player.
            StatsSystem first = Find("Level/Wall0").GetComponent<StatsSystem>(), second = Find("Level/Wall1").GetComponent<StatsSystem>();
            // Fires to the right for the full 2 s, since the stop condition never holds.
            Fixture.Shoot(Reach, 0f, () => false, 2f);
            Assert.Equal(100f, first.CurrentHealth);   // the machine gun's bullets
            SaveManager.UnlockWeapon(AttackType.Howitzer);
            SaveManager.EquipWeapon(AttackType.Howitzer);
            // One frame lets the change of equipped weapon take effect before firing.
            EngineHost.Frame();
            // A condition that never holds makes this a plain 4-second walk right, which leaves
            // the player pressed against the wall.
            Walk(1f, () => false, 4f);   // up against it
            // Fixture.Shoot returns whether the condition held in time; the message shows the
            // first wall's health left when it did not.
            Assert.True(Fixture.Shoot(Reach, 0f, () => first.IsDied, 4f), $"the howitzer's shots from its face: {first.CurrentHealth}");
            // The second wall is never shot; its death comes from the first wall falling.
            Assert.True(second.IsDied);
            // 1.2 s for both walls to fade out and for the blocker to be removed.
            EngineHost.Run(1.2f);
            Assert.Null(GameObject.Find("BlockWay"));
            // Alpha is checked to three decimals, so the fade must have fully finished.
            Assert.Equal(0f, first.GetComponent<SpriteRenderer>().color.a, 3);
            Assert.Equal(0f, second.GetComponent<SpriteRenderer>().color.a, 3);
            Walk(1f, () => Player.transform.position.x > 28f);
            Assert.True(Player.transform.position.x > 28f, "the way is open");
        }
        // ---- checkpoints and exits ----

        /// <summary>Walks right from the second checkpoint until the way out takes over; the scenes loaded meanwhile.</summary>
        static List<string> WalkOut(string scene)
        {
            // Checkpoint 2 is the last before the exits, so a short walk right reaches the way
            // out.
            Start(scene, 2);
            var loaded = new List<string>();
            // Records the name of every scene loaded while the handler is attached, in order.
            UnityEngine.Events.UnityAction<Scene, LoadSceneMode> count = (s, m) => loaded.Add(s.name);
            SceneManager.sceneLoaded += count;
            try
            {
                // Stops walking once a scene has loaded or the HUD has hidden the controls, that
                // is, once the exit has taken the player over.
                Walk(1f, () => loaded.Count > 0 || !Hud.playerHasControllButtons);
                // Exits that animate first, such as the elevator, load their scene only later, so
                // this waits up to 5 s for the load.
                Until(() => loaded.Count > 0, 5f);
                // Three more seconds, so any second load of the same exit would be caught in the
                // list.
                EngineHost.Run(3f);
            }
            finally { SceneManager.sceneLoaded -= count; }
            return loaded;
        }

        [Theory]
        [InlineData("JunglePlanet_Forest", "JunglePlanet_Cave")]   // the checkpoint that changes scene
        [InlineData("JunglePlanet_Cave", "JunglePlanet_Tree")]   // a door
        [InlineData("StonePlanet_Outdoors", "StonePlanet_Underground")]   // the elevator
        [InlineData("IcePlanet_Turret", "IcePlanet_BunkerPart1")]   // the bunker's gate
        public void TheWayOutAtTheEndTakesThePlayerOnToTheNextSceneOnce(string scene, string next)
        {
            // Comparing with a one-element array requires exactly one load, and it must be the
            // named next scene.
            Assert.Equal(new[] { next }, WalkOut(scene));
            // A precision of 0 compares after rounding to whole units, and the start is at (0, 1).
            Assert.Equal(0f, Player.transform.position.x, 0);   // on the next scene's start
            Assert.Equal(1f, Player.transform.position.y, 2);
            Assert.False(Stats.IsDied);
        }

        [Fact]
        public void TheElevatorRidesThePlayerDownAndTheGateWalksThePlayerInBeforeTheirScenesLoad()
        {
            Start("StonePlanet_Outdoors", 2);
            // The walk stops as soon as the elevator takes the controls away.
            Walk(1f, () => !Hud.playerHasControllButtons);
            // 2.9 s later the old scene is still active, so the ride happens before the load.
            EngineHost.Run(2.9f);
            Assert.Equal("StonePlanet_Outdoors", Scene);
            // The elevator has gone down to y -6, and the player stands about one unit above it.
            Assert.Equal(-6f, Find("Level/Elevator").position.y, 1);
            Assert.InRange(Player.transform.position.y, -5f, -4.5f);   // standing on it

            Start("IcePlanet_Turret", 2);
            Walk(1f, () => !Hud.playerHasControllButtons);
            // The position when the controls went, measured against 1.9 s later.
            float x = Player.transform.position.x;
            EngineHost.Run(1.9f);
            Assert.Equal("IcePlanet_Turret", Scene);
            // Moving 10 to 14 units in 1.9 s without input shows the gate walking the player in.
            Assert.InRange(Player.transform.position.x, x + 10f, x + 14f);   // walks in by itself for 2 s
            // Both gate leaves have reached their opened local positions, checked to three
            // decimals.
            Assert.Equal(-8.92f, Find("Level/BunkerGate/LeftGate").localPosition.x, 3);
            Assert.Equal(-1.96f, Find("Level/BunkerGate/RightGate").localPosition.x, 3);
        }

        [Fact]
        public void TheFriendDogLandsAndThePlayerWhoReachesItGoesToTheFinalComic()
        {
            Start("JunglePlanet_BossFight", 2);
            // After the two-second start the dog should already have landed and been made
            // kinematic.
            Rigidbody2D friend = Find("Level/FriendDog").GetComponent<Rigidbody2D>();
            Assert.True(friend.isKinematic, "landed");
            Assert.Equal(0.5f, friend.position.y, 2);
            // Marks the jungle planet as finished before walking, so reaching the dog leads to the
            // final comic.
            LoadPlatformer.SetFinalPlanet(SpaceMap.ProgresStates.JunglePlanet);   // as the boss's death does
            Walk(1f, () => Scene != "JunglePlanet_BossFight");
            Assert.Equal("JunglePlanet_FinalComic", Scene);
            // After the scene change the static player reference is checked as null.
            Assert.Null(Player);   // the level left behind
        }

        [Fact]
        public void ArrivingFromThePlanetsLastSceneTheStartIsOfferedAsACheckpointAtItsPrice()
        {
            Start("IcePlanet_Part2");
            // On a fresh start of this scene no save offer is shown.
            Assert.False(Hud.isSaveMessageOpen);   // the planet's first scene here
            // Saving a point in the bunker scene and restarting makes the player arrive here from
            // there.
            SaveManager.SetSavedPointOnPlanet("IcePlanet_BunkerPart1", 1);
            SaveManager.SaveData();
            Fixture.Restart("IcePlanet_Part2");
            EngineHost.Run(2f);
            Assert.True(Hud.isSaveMessageOpen);
            // The price shown on the offer, read from the Text of the object named "Price".
            Assert.Equal("-20", GameObject.Find("Price").GetComponent<UnityEngine.UI.Text>().text);
        }

        [Fact]
        public void AContinuationPastTheBossArenasFirstCheckpointRaisesThePylonToItsLastPoint()
        {
            Start("JunglePlanet_BossFight", 2);
            // Half a second suffices for the pylon to be placed at its last point, with no rise to
            // watch.
            EngineHost.Run(0.5f);
            Assert.Equal(Find("Level/PylonPoint2").position, Find("Level/Pylon").position);
            // The first checkpoint's collider is disabled, so it cannot trigger again.
            Assert.False(Find("Level/SavePoint1").GetComponent<BoxCollider2D>().enabled, "spent");
        }
        // ---- player areas ----

        [Theory]
        [InlineData(false)]
        [InlineData(true)]   // mirrored as it turns
        public void ThePlatformRunsWhileThePlayerIsInItsAreaTurningAtItsLimits(bool flip)
        {
            Start("StonePlanet_Outdoors");
            Transform platform = Find("Level/Platform");
            // Sets the flipTransform field to true before any frames run, so the flipped run is
            // measured from the start.
            if (flip) platform.GetComponent<EndlessMove>().Set("flipTransform", true);
            // The platform starts at x 16 and, while the player is in its area, runs between 12
            // and 20, four units either side.
            Assert.Equal(16f, platform.position.x);
            Walk(1f, () => Player.transform.position.x > 7f);
            float least = 99f, most = 0f;
            // 480 frames, long enough to reach both limits.
            for (int frame = 0; frame < 8 * 60; frame++)
            {
                EngineHost.Frame();
                least = Mathf.Min(least, platform.position.x);
                most = Mathf.Max(most, platform.position.x);
            }
            // Each limit may be overshot by at most 0.1, since the platform turns once it reaches
            // it.
            Assert.InRange(most, 20f, 20.1f);
            Assert.InRange(least, 11.9f, 12f);
            // Past x 11 the player has left the area, and the platform's x must then stay fixed
            // for a second.
            Walk(1f, () => Player.transform.position.x > 11f);   // out of the area
            float x = platform.position.x;
            EngineHost.Run(1f);
            Assert.Equal(x, platform.position.x);
            // Back below x 9 the player is inside the area again, so the platform moves on within
            // half a second.
            Walk(-1f, () => Player.transform.position.x < 9f);   // in again
            EngineHost.Run(0.5f);
            Assert.NotEqual(x, platform.position.x);
        }

        // ---- the pylon ----

        [Fact]
        public void ThePylonRisesAPointAfterTheCameraCutToItAndOnlyOnePointAtATime()
        {
            Start("JunglePlanet_BossFight");
            var pylon = Piece<MoveToPointThis>();
            // Transforms for PylonPoint0, PylonPoint1 and PylonPoint2, indexed 0 to 2.
            Transform[] points = Enumerable.Range(0, 3).Select(i => Find("Level/PylonPoint" + i)).ToArray();
            pylon.MoveNext();   // as the jungle boss does
            // The second call comes while the first rise is still under way.
            pylon.MoveNext();
            EngineHost.Run(0.9f);
            // During the camera cut the HUD takes the controls from the player.
            Assert.False(Hud.playerHasControllButtons);
            Assert.True(Camera.main.transform.position.x > 14f, "the camera goes to the pylon");
            // At 0.9 s the pylon still stands at its starting height of -3; the rise follows the
            // cut.
            Assert.Equal(-3f, pylon.transform.position.y);
            EngineHost.Run(1.7f);
            // At 2.6 s the pylon is at point 0 and not beyond it, despite the second call.
            Assert.Equal(points[0].position, pylon.transform.position);
            EngineHost.Run(1f);
            // At 3.6 s the controls are back, and two seconds later the camera is back on the
            // player.
            Assert.True(Hud.playerHasControllButtons);
            EngineHost.Run(2f);
            Assert.InRange(Camera.main.transform.position.x, 5f, 8f);   // back on the player
            // A call made after the first rise has finished takes the pylon on to point 1.
            pylon.MoveNext();
            EngineHost.Run(3f);
            Assert.Equal(points[1].position, pylon.transform.position);
        }

        // ---- pools and spawners ----

        [Fact]
        public void StonesFallFromTheRoofEveryFewSecondsHurtThePlayerUnderThemAndGoBackToThePool()
        {
            Start("StonePlanet_Underground");
            Transform roof = Find("Level/Rockfall");
            // At x 13.8 the player stands under the rockfall.
            Walk(1f, () => Player.transform.position.x > 13.8f);
            var falls = new List<float>();
            var falling = new HashSet<Transform>();
            for (int frame = 0; frame < 20 * 60; frame++)
            {
                EngineHost.Frame();
                // HashSet.Add is true only when a stone first turns active, so each fall is timed
                // once. Remove is true only when an active stone goes inactive, and that stone
                // must by then be back at the roof's position.
                foreach (Transform stone in roof)
                    if (stone.gameObject.activeSelf && falling.Add(stone)) falls.Add(Time.time);
                    else if (!stone.gameObject.activeSelf && falling.Remove(stone)) Assert.Equal(roof.position, stone.position);
            }
            // Falls come 2 to 5.05 s apart, which allows 4 to 9 of them in 20 s.
            Assert.All(falls.Zip(falls.Skip(1), (a, b) => b - a), gap => Assert.InRange(gap, 2f, 5.05f));
            Assert.InRange(falls.Count, 4, 9);
            // Two stones in the pool means none had to be added: each fallen stone was returned
            // before it was needed again.
            Assert.Equal(2, roof.childCount);   // each back before the next
            Assert.True(Stats.CurrentHealth < 100f, "hit");
            // Nine falls at the 22 maximum hit is the most damage allowed, so health must stay
            // above that.
            Assert.True(Stats.CurrentHealth > 100f - 9 * 22f);
        }

        [Fact]
        public void APoolWithAllItsStonesOutMakesAnotherAndStopsWhenToldTo()
        {
            Start("StonePlanet_Underground");
            var pool = Piece<PoolManager>();
            // Stopping the pool's own spawning leaves only the explicit calls below to activate
            // stones.
            pool.isSpawned = false;   // as the stone boss stops its tube
            // Two seconds let every stone already out return to the pool.
            EngineHost.Run(2f);
            Assert.All(pool.transform.Cast<Transform>(), stone => Assert.False(stone.gameObject.activeSelf));
            // Three activations on a pool of two stones force it to make a third, giving three
            // children.
            for (int i = 0; i < 3; i++) pool.ActivateOne(pool.transform.position + Vector3.right * i);   // as the jungle boss lays eggs
            Assert.Equal(3, pool.transform.childCount);
            Assert.All(pool.transform.Cast<Transform>(), stone => Assert.True(stone.gameObject.activeSelf));
            EngineHost.Run(2f);
            Assert.All(pool.transform.Cast<Transform>(), stone => Assert.False(stone.gameObject.activeSelf));
            // With spawning stopped, no stone comes out on its own even after six more seconds.
            EngineHost.Run(6f);
            Assert.All(pool.transform.Cast<Transform>(), stone => Assert.False(stone.gameObject.activeSelf));
        }

        [Fact]
        public void CrystalsRiseOnTheGroundAroundThePlayerShrinkAsTheyAreHitAndAllSinkAtTheEnd()
        {
            Start("LavaPlanet_Boss");
            var spawn = Piece<SpawnNearThePlayer>();
            // Three crystals, eight apart. For a player at x, they stand at x - 12, x - 4 and x +
            // 4, as the assert below checks after sorting.
            spawn.SpawnNearPlayer(3, 8f);   // as the lava boss does
            EmergingCrystal[] crystals = spawn.GetComponentsInChildren<EmergingCrystal>();
            float x = Player.transform.position.x;
            Assert.Equal(new[] { x - 12f, x - 4f, x + 4f }, crystals.Select(c => c.transform.position.x).OrderBy(v => v));
            Assert.All(crystals, c => Assert.Equal(0f, c.transform.position.y, 3));   // on the ground
            // The crystal right of the player is the one at x + 4; its "Scale" child carries the
            // health and the size.
            Transform body = crystals.Single(c => c.transform.position.x > x).transform.Find("Scale");
            var stats = body.GetComponent<StatsSystem>();
            Shoot(body.gameObject);
            EngineHost.Run(1f);
            // One second after one hit, the body's y scale equals its health percentage, checked
            // to two decimals.
            Assert.Equal(stats.CurrentHealthPercent(), body.localScale.y, 2);
            // Shoots once per step of Until, for up to 2 s, until the crystal dies.
            Until(() => { Shoot(body.gameObject); return stats.IsDied; }, 2f);
            // The dead crystal's parent object is switched off.
            Assert.False(body.parent.gameObject.activeSelf);
            // Deactivating all removes every crystal from the spawner's active children.
            spawn.DeactivateAll();
            Assert.Empty(spawn.GetComponentsInChildren<EmergingCrystal>());
        }

        // ---- moving platforms and the conveyor ----

        [Fact]
        public void TheLiftStartsWhenSteppedOnAndCarriesThePlayerUpAndDownWithinItsLimitsItsPoleStretching()
        {
            Start("StonePlanet_Outdoors");
            Transform lift = Find("Level/Lift"), pole = Find("Level/Pole");
            // Past x 23.5 the player is on the lift, which starts moving.
            Walk(1f, () => Player.transform.position.x > 23.5f);
            float low = 99f, high = -99f, top = 0f;
            for (int frame = 0; frame < 9 * 60; frame++)
            {
                EngineHost.Frame();
                low = Mathf.Min(low, lift.position.y);
                high = Mathf.Max(high, lift.position.y);
                top = Mathf.Max(top, Player.transform.position.y);
                // In every frame the pole's y scale equals the lift's height plus one, so the pole
                // stretches with the lift.
                Assert.Equal(lift.position.y + 1f, pole.localScale.y, 1);
            }
            // The lift runs up to about 5 and down to about -0.27 within the 540 frames.
            Assert.InRange(high, 5f, 5.1f);
            Assert.InRange(low, -0.3f, -0.25f);
            // The player's highest point is 1.1 to 1.4 above the lift's top, riding on it.
            Assert.InRange(top, 6.1f, 6.4f);   // on top of it
            Assert.True(Player.transform.position.y > 1f, "still on it");
            Assert.InRange(Player.transform.position.x, 23f, 24f);
        }

        [Fact]
        public void TheConveyorCarriesAPlayerStandingOnItAndTheBossSpeedsItUpBackwards()
        {
            Start("StonePlanet_Boss");
            var conveyor = Piece<ConveyorLogic>();
            Walk(1f, () => Player.transform.position.x > 2f);
            // A touch is held while the jump button is clicked, which lands the player on the
            // belt.
            EngineHost.Touch(410f, 140f);
            EngineHost.Click(EngineHost.FindPath("JumpButton"));
            // Grounded above y 1.4 means standing on the belt's top.
            Until(() => Player.IsGrounded && Player.transform.position.y > 1.4f, 2f);
            // With the touch released, the only thing moving the player is the belt.
            EngineHost.Release();
            EngineHost.Run(1.5f);
            Assert.Equal(2f, Player.rigidbody2D.velocity.x, 1);
            Transform belt = conveyor.transform.Find("Belt");
            float x = Player.transform.position.x, beltX = belt.localPosition.x;
            EngineHost.Run(2f);
            // Two seconds at 2 per second carries the player 4 units, and the belt's local x moves
            // 4 as well.
            Assert.Equal(x + 4f, Player.transform.position.x, 1);
            Assert.Equal(beltX + 4f, belt.localPosition.x, 1);   // its belt along with it
            conveyor.SetSpeed(-6f);
            EngineHost.Run(1f);
            Assert.Equal(-6f, Player.rigidbody2D.velocity.x, 0);
            beltX = belt.localPosition.x;
            EngineHost.Run(0.5f);
            // At speed -6 the belt covers 3 × 2 × 0.5 = 3 units backwards in 0.5 s, that is, three
            // times its usual 2 per second.
            Assert.Equal(beltX - 3f * 2f * 0.5f, belt.localPosition.x, 1);   // the belt three times as fast, backwards
            conveyor.SetSpeedDefault();
            EngineHost.Run(1.5f);
            // Restoring the default speed brings the player back to 2 per second within 1.5 s.
            Assert.Equal(2f, Player.rigidbody2D.velocity.x, 1);
        }

        [Fact]
        public void OffTheConveyorOntoALedgeAtItsEndThePlayerRunsAtItsOwnSpeed()
        {
            Start("StonePlanet_Boss");
            // The ledge gets the ground layer and the "Ground" tag, so the player can stand on it.
            var ledge = new GameObject("Ledge") { layer = PlatformerLevels.GroundLayer, tag = "Ground" };
            ledge.transform.position = new Vector3(28f, 0f, 0f);
            // Centred at x 28 with width 4.2, the ledge spans x 25.9 to 30.1.
            ledge.AddComponent<BoxCollider2D>().size = new Vector2(4.2f, 1f);   // from 25.9, flush with the belt's top
            Walk(1f, () => Player.transform.position.x > 2f);
            // Unlike the conveyor test, the touch stays held, so the player keeps running on its
            // own as well.
            EngineHost.Touch(410f, 140f);
            EngineHost.Click(EngineHost.FindPath("JumpButton"));
            Until(() => Player.IsGrounded && Player.transform.position.y > 1.4f, 2f);
            Assert.True(Until(() => Player.transform.position.x > 27f, 5f));
            EngineHost.Run(0.1f);
            // Once on the ledge, the player's speed is its own running speed of 7, no longer
            // changed by the belt.
            Assert.Equal(7f, Player.rigidbody2D.velocity.x, 1);
            EngineHost.Release();
        }

        // ---- hazards and props ----

        [Fact]
        public void ThePushPlatformSweepsTheGroundAndShocksAndThrowsBackThePlayerItTouchesOncePerSecond()
        {
            // From checkpoint 2 the push platform is ahead of the player on the walk right.
            Start("WaterPlanet_Boss", 2);   // past the boss's arena, at the far end
            var platform = Piece<WaterBossPushPlatform>();
            Walk(1f, () => Stats.CurrentHealth < 100f);
            float hit = 100f - Stats.CurrentHealth;
            Assert.InRange(hit, 13.5f, 33f);
            Assert.True(Player.IsStunned);
            Assert.True(Player.rigidbody2D.velocity.x < -5f, "thrown back, away from it");
            // The platform's lightning is active while it shocks.
            Assert.True(platform.GetComponentInChildren<LightningBoltScript>().IsActive);
            EngineHost.Run(0.5f);
            // Half a second later no second hit has landed, since it hurts at most once per
            // second.
            Assert.Equal(100f - hit, Stats.CurrentHealth);
        }

        [Fact]
        public void TheSpruteHeadsEyesFollowThePlayerAndItFallsAtTheFifthShotSeen()
        {
            Start("WaterPlanet_Part2");
            Transform head = Find("Level/SpruteHead"), eye = head.Find("EyeRight");
            // The right eye starts turned 22 degrees.
            Assert.Equal(22f, eye.localEulerAngles.z, 1);
            Walk(1f, () => Player.transform.position.x > 16.5f);
            EngineHost.Frame();
            // DeltaAngle maps a stored angle such as 359 to -1, so looking straight down is
            // checked within ±3 degrees.
            Assert.InRange(Mathf.DeltaAngle(0f, eye.localEulerAngles.z), -3f, 3f);   // looking straight down at it
            // Moving back left of x 10 before shooting at the head.
            Walk(-1f, () => Player.transform.position.x < 10f);
            for (int i = 0; i < 4; i++) Shoot(head.gameObject);
            EngineHost.Run(1f);
            // Four hits leave the head up at y 5.
            Assert.Equal(5f, head.position.y);
            Shoot(head.gameObject);
            EngineHost.Run(1f);
            // The fifth hit drops it to about y 0.5, on the ground.
            Assert.Equal(0.5f, head.position.y, 1);   // fallen to the ground
        }

        [Fact]
        public void TheRottenLogCrumblesWhenThePlayerBumpsIntoItAndLetsThePlayerThrough()
        {
            Start("JunglePlanet_Tree");
            Animation crumble = Find("Level/RottenLog").GetComponent<Animation>();
            // The walk stops as soon as the crumble animation starts, within 4 s.
            Walk(1f, () => crumble.isPlaying, 4f);
            Assert.True(crumble.isPlaying);
            // The log stops the player between x 8.5 and 9.
            Assert.InRange(Player.transform.position.x, 8.5f, 9f);   // stopped by it
            EngineHost.Run(1.1f);
            // After 1.1 s the log is gone, and GameObject.Find no longer returns it.
            Assert.Null(GameObject.Find("RottenLog"));
            Walk(1f, () => Player.transform.position.x > 12f, 2f);
            Assert.True(Player.transform.position.x > 12f);
        }
        // ---- backgrounds and decoration ----

        static Transform Background(string path) => Find("CameraContainer(Clone)/Background/" + path);

        [Fact]
        public void TheForestLayersMoveByTheirPartOfTheCamerasMovesAgainstItAndWrapRoundTheirTiles()
        {
            // Starting positions are read once, and all later moves are measured from them.
            Start("JunglePlanet_Forest");
            Transform far = Background("FarLayer"), near = Background("NearLayer");
            float camera = Camera.main.transform.position.x, farX = far.localPosition.x, nearX = near.localPosition.x, time = Time.time;
            Walk(1f, () => Player.transform.position.x > 6f);
            EngineHost.Run(2f);
            float moved = Camera.main.transform.position.x - camera;
            Assert.InRange(moved, 5f, 7f);
            // The near layer moves back by half the camera's move; for a 6-unit move it shifts by
            // -3.
            Assert.Equal(nearX - 0.5f * moved, near.localPosition.x, 2);
            // The far layer moves back by a fifth of the camera's move and also drifts 0.2 per
            // second on its own.
            Assert.Equal(farX - 0.2f * moved + 0.2f * (Time.time - time), far.localPosition.x, 1);   // and drifting
            Walk(1f, () => Player.transform.position.x > 26f);
            EngineHost.Run(2f);
            moved = Camera.main.transform.position.x - camera;
            // C# % keeps the sign of the left side, so a layer pushed back 13 units past its start
            // shows as -5. It has been put back by one whole 8-unit tile.
            Assert.Equal((nearX - 0.5f * moved) % 8f, near.localPosition.x, 2);   // back by whole tiles
        }

        [Fact]
        public void TheGlowingPlantGrowsAndShrinksWithinItsLimits()
        {
            Start("JunglePlanet_Forest");
            var scale = Piece<EndlessScale>();
            // The largest change in one frame. The scale may overshoot its limits by up to two
            // such steps before turning back.
            float step = Mathf.Abs(scale.speed) * EngineHost.FrameTime, last = scale.transform.localScale.x;
            bool grew = false, shrank = false;
            for (int frame = 0; frame < 300; frame++)
            {
                EngineHost.Frame();
                float x = scale.transform.localScale.x;
                Assert.InRange(x, scale.minimalScale - 2 * step, scale.maximumScale + 2 * step);
                // Records whether the scale has moved each way at least once across the 300
                // frames.
                grew |= x > last;
                shrank |= x < last;
                last = x;
            }
            Assert.True(grew && shrank, "the scale should turn back at its limits");
        }

        [Fact]
        public void TheFallingShipFliesToTheWreckThenHides()
        {
            Start("JunglePlanet_Forest");
            Transform ship = Background("ShipFall/Ship");
            Vector3 start = ship.parent.Find("ShipStart").position, wreck = ship.parent.Find("Wreck").position;
            bool flew = false;
            // The loop stops once the ship has flown and then hidden, or after 480 frames.
            for (int frame = 0; frame < 8 * 60 && !(flew && !ship.gameObject.activeSelf); frame++)
            {
                EngineHost.Frame();
                // Frames before the ship sets off, or after it hides, are skipped.
                if (!ship.gameObject.activeSelf) continue;
                // While flying, the ship stays between the start marker's x and the wreck's x.
                Assert.InRange(ship.position.x, start.x, wreck.x);
                flew = true;
            }
            Assert.True(flew, "the ship should have set off within the blinking delay");
            Assert.False(ship.gameObject.activeSelf);
            // Once hidden, the ship rests exactly at the wreck.
            Assert.Equal(wreck, ship.position);
        }

        [Fact]
        public void TheLampBlinksThreeTimesInABurstEveryFewSeconds()
        {
            // Loaded without Start's two-second run, so the lamp is watched from the first frames.
            Fixture.Load("JunglePlanet_Forest");
            SpriteRenderer lamp = Background("NearLayer/Lamp").GetComponent<SpriteRenderer>();
            var changes = new List<float>();
            Color last = lamp.color;
            // The loop runs until nine colour changes have been seen and one more second has
            // passed after the ninth, so a tenth would be caught. It stops at 900 frames at most.
            for (int frame = 0; frame < 15 * 60 && (changes.Count < 9 || Time.time < changes[8] + 1f); frame++)
            {
                EngineHost.Frame();
                if (lamp.color != last) changes.Add(Time.time);
                last = lamp.color;
            }
            // Nine changes make three bursts of three.
            Assert.Equal(9, changes.Count);
            for (int i = 0; i < changes.Count; i += 3)
            {
                // Within a burst, the changes come 0.1 s and then 0.2 s apart.
                Assert.Equal(0.1f, changes[i + 1] - changes[i], 1);
                Assert.Equal(0.2f, changes[i + 2] - changes[i + 1], 1);
                // A burst starts 1.5 to 4.5 s after the one before, with 0.1 s of slack below and
                // 0.4 s above.
                if (i > 0) Assert.InRange(changes[i] - changes[i - 3], 1.5f - 0.1f, 4.5f + 0.4f);
            }
        }

        [Fact]
        public void TheLampSwitchedOnOrOffShowsThatStateEvenIfAlreadyIn()
        {
            Fixture.Load("JunglePlanet_Forest");
            var blinking = Piece<LightBlinking>();
            SpriteRenderer lamp = Background("NearLayer/Lamp").GetComponent<SpriteRenderer>();
            Color on = lamp.color;
            // Switching on an already lit lamp keeps the lit colour.
            blinking.ToggleLampAndLight(true);
            Assert.Equal(on, lamp.color);
            blinking.ToggleLampAndLight(false);
            // A second switch-off in a row must also leave it showing off.
            blinking.ToggleLampAndLight(false);
            Assert.NotEqual(on, lamp.color);
            blinking.ToggleLampAndLight(true);
            Assert.Equal(on, lamp.color);
        }

        [Fact]
        public void TheBunkersMonitorFlickersOnlyWhileSeenItsAlarmSparksAndItsPipesSlideAgainstTheCamera()
        {
            // The bunker's monitor and alarm are in view at the start.
            Start("IcePlanet_BunkerPart1");
            SpriteRenderer monitor = Find("Level/Monitor").GetComponent<SpriteRenderer>();
            var sparks = Find("Level/AlarmLamp/Sparks").GetComponent<ParticleSystem>();
            Transform pipes = Find("Level/Pipes");
            int flickers = 0, sparked = 0;
            Sprite last = monitor.sprite;
            for (int frame = 0; frame < 5 * 60; frame++)
            {
                EngineHost.Frame();
                if (monitor.sprite != last) flickers++;
                last = monitor.sprite;
                if (sparks.isPlaying) sparked++;
            }
            // Nine to eleven sprite changes in 300 frames, about one every half second over 5 s.
            Assert.InRange(flickers, 9, 11);   // every half second
            Assert.True(sparked > 0);
            float pipesX = pipes.position.x;
            Walk(1f, () => Player.transform.position.x > 28f);
            EngineHost.Run(2f);
            // After the walk to x 28, the pipes have moved left by more than 0.1 against the
            // camera.
            Assert.True(pipes.position.x < pipesX - 0.1f, "back as the camera goes on");
            flickers = 0;
            for (int frame = 0; frame < 2 * 60; frame++)
            {
                EngineHost.Frame();
                if (monitor.sprite != last) flickers++;
                last = monitor.sprite;
            }
            // Out of sight, the monitor does not change its sprite at all.
            Assert.Equal(0, flickers);   // out of sight
        }

        [Fact]
        public void TheMountainsKeepTheirHeightAsTheCameraRisesUntilTheirLimitWhileTheRobotAndRadarWork()
        {
            Start("StonePlanet_Outdoors");
            Transform mountains = Background("Mountains"), robot = Find("Level/Repairman"), radar = Find("Level/Radar");
            Sprite look = robot.GetComponent<SpriteRenderer>().sprite;
            // With the camera at its usual height, the mountains sit at local y 1.
            Assert.Equal(1f, mountains.localPosition.y, 2);   // the camera at its usual height
            // Past x 23.5 the player rides the lift, which takes the camera up.
            Walk(1f, () => Player.transform.position.x > 23.5f);
            float lowest = 99f;
            for (int frame = 0; frame < 4 * 60; frame++)
            {
                EngineHost.Frame();
                // In every frame the mountains stay between local y -1 and 3.
                Assert.InRange(mountains.localPosition.y, -1f, 3f);
                lowest = Mathf.Min(lowest, mountains.localPosition.y);
            }
            // They reach -1 exactly, and as the camera climbs further they are held there.
            Assert.Equal(-1f, lowest);   // held at the lowest as the camera went up with the lift
            Assert.True(Camera.main.transform.position.y > 3f);
            // The robot's sprite changes within one second of waiting.
            Assert.True(Until(() => robot.GetComponent<SpriteRenderer>().sprite != look, 1f), "the robot works (a new look each 5 to 10 s)");
            Assert.NotEqual(0f, radar.eulerAngles.y);
        }

        [Fact]
        public void TheSmokeScrollsRoundItsTileAndTheGlobeTurnsAsTheCameraGoesBy()
        {
            // Over 1500 frames the smoke's x stays between -30 and 0, so it wraps round its tile
            // rather than drifting off.
            Start("LavaPlanet_Start");
            Transform smoke = Background("Smoke");
            for (int frame = 0; frame < 25 * 60; frame++)
            {
                EngineHost.Frame();
                Assert.InRange(smoke.localPosition.x, -30f, 0f);
            }
            // A second Start within the same test loads the water planet for the globe check.
            Start("WaterPlanet_Start");
            Transform globe = Background("Globe");
            Vector3 turned = globe.localEulerAngles;
            Walk(1f, () => Player.transform.position.x > 10f);
            // After the walk past x 10 the globe's x rotation differs from its value at the start.
            Assert.NotEqual(turned.x, globe.localEulerAngles.x);
        }
    }
}
