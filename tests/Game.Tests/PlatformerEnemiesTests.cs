/*
 * Plays platformer levels frame by frame through EngineHost, steering the player with simulated
 * touches on the movement and attack sticks, and checks what the levels' enemies do in response:
 * their state logic, animator flags, physics bodies, colliders and the health they deal or lose.
 * Each test starts a level with StartLevel, picks its enemy by the x nearest to it, and advances
 * time with Frame, Run or Until, which polls a condition up to a time limit and reports whether it
 * came true. Many checks read Time.time between two Until calls, so the order of touches, releases
 * and waits decides what is measured. The static helpers at the top are shared: WalkTo and Tap
 * drive input, and the rest reach into an enemy's fields by name through Field.
 */
using System;
using System.Linq;
using GamePlayer;
using Platformer;
using Platformer.Attack;
using Platformer.Enemy;
using UnityEngine;
using Random = UnityEngine.Random;
using Xunit;
using static Game.Tests.Fixture;

namespace Game.Tests
{
    /// <summary>The enemies of the platformer levels, played against the player as the levels place them (the ground
    /// from x -20 to 100, the player starting at (0, 1)).</summary>
    public class PlatformerEnemiesTests
    {
        /// <summary>Holds the movement joystick toward x until the player gets there (or the time is up), then lets go.</summary>
        static void WalkTo(float x, float seconds = 10f)
        {
            // Mathf.Sign gives +1 or -1, and +1 when the player already stands on x, so the
            // condition below is then met at once. With the player at 0 and x = 3, side is 1 and
            // the walk ends once x reaches 3 or more; with x = -8, side is -1 and it ends once x
            // is -8 or less.
            float side = Mathf.Sign(x - Player.transform.position.x);
            // The stick is held Reach away from its centre along x, on the side of the target, for
            // the whole walk.
            EngineHost.Touch(MoveStick.x + side * Reach, MoveStick.y);
            // The result of Until is not checked, so on time-out the walk just stops where the
            // player got to.
            Until(() => side * (Player.transform.position.x - x) >= 0f, seconds);
            // The extra frame after the release lets the release take effect before the caller's
            // next step.
            EngineHost.Release();
            EngineHost.Frame();
        }

        /// <summary>A tap on the screen (not on a control).</summary>
        static void Tap()
        {
            // One frame between touch and release, so the touch is seen for exactly one frame
            // before it ends.
            EngineHost.Touch(960f, 700f);
            EngineHost.Frame();
            EngineHost.Release();
            EngineHost.Frame();
        }

        /// <summary>
        /// Reads the enemy's field named stateLogic, the state the checks below compare against
        /// EnemyStateLogic values.
        /// </summary>
        static EnemyStateLogic State(EnemyCore enemy) => Field<EnemyStateLogic>(enemy, "stateLogic");

        /// <summary>The level's enemy of that kind nearest to x.</summary>
        static T Enemy<T>(float x) where T : Component =>
            UnityEngine.Object.FindObjectsOfType<T>().OrderBy(e => Mathf.Abs(e.transform.position.x - x)).First();

        /// <summary>
        /// The body's Animator in the enemy's children; the flags, the mesh renderer and the
        /// RendererGroundHandler below are all read from that same object.
        /// </summary>
        static Animator Look(EnemyCore enemy) => enemy.GetComponentInChildren<Animator>();
        /// <summary>
        /// The enemy's anger zone box, whose size and enabled flag show whether the player was
        /// noticed and whether the enemy sleeps.
        /// </summary>
        static BoxCollider2D Zone(EnemyCore enemy) => Field<BoxCollider2D>(enemy, "colliderAngerZone");
        static Color Skin(EnemyCore enemy) => Look(enemy).GetComponent<RendererGroundHandler>().GetCurrentColor();
        /// <summary>
        /// Read fresh on each use, so a saved value minus Health gives the damage taken since it
        /// was saved.
        /// </summary>
        static float Health => Player.statsPlayer.CurrentHealth;

        // ---- the ground enemies' life (a Clesh of JunglePlanet_Forest, walking within 11 and 21) ----

        [Fact]
        public void AGroundEnemyPatrolsWithinItsLimitsTurningAtThem()
        {
            StartLevel("JunglePlanet_Forest", EngineHost.FrameTime);
            // 16 is the middle of its limits 11 and 21, so the nearest Clesh is the one patrolling
            // there.
            var clesh = Enemy<CleshController>(16f);
            Assert.Equal(new ConstraintCoord(11f, 21f), clesh.holdLimits);
            WalkTo(3f);   // the camera sees all of its way, the player stays out of its zone
            // least starts above and most below any position in the level's range, so the first
            // frame replaces both.
            float least = 100f, most = 0f;
            int turns = 0;
            bool right = clesh.rendererHandler.IsRotatedRight;
            // 12 * 60 frames, which is twelve seconds if each frame is a sixtieth of a second.
            for (int frame = 0; frame < 12 * 60; frame++)
            {
                EngineHost.Frame();
                least = Mathf.Min(least, clesh.transform.position.x);
                most = Mathf.Max(most, clesh.transform.position.x);
                // A turn is counted each frame the facing differs from the facing the frame
                // before.
                if (clesh.rendererHandler.IsRotatedRight != right) turns++;
                right = clesh.rendererHandler.IsRotatedRight;
            }
            // Still searching after the whole run, so the player was never noticed from x 3.
            Assert.Equal(EnemyStateLogic.SearchTarget, State(clesh));
            // A little slack around each limit, since the enemy turns within a frame's step of 11
            // and 21.
            Assert.InRange(least, 10.9f, 11.5f);
            Assert.InRange(most, 20.5f, 21.1f);
            // At least two turns means it reached both limits at least once.
            Assert.True(turns >= 2, $"{turns} turns");
            Assert.Equal(right ? 180f : 0f, Look(clesh).transform.localEulerAngles.y, 3);   // the body faces its way
        }

        [Fact]
        public void AGroundEnemyJumpsOverAnObstacleInItsWay()
        {
            StartLevel("JunglePlanet_Forest", EngineHost.FrameTime);
            var clesh = Enemy<CleshController>(16f);
            WalkTo(3f);
            // The wall is set 1.6 ahead of where it faces, e.g. facing right at x 14 puts it at
            // 15.6.
            float side = clesh.rendererHandler.IsRotatedRight ? 1f : -1f, wallX = clesh.transform.position.x + side * 1.6f;
            // The Ground tag and the levels' ground layer make it an obstacle like the level's own
            // ground.
            var wall = new GameObject("Rock") { tag = "Ground", layer = PlatformerLevels.GroundLayer };
            // A 1 by 1.5 box centred at y 0.75, so it stands from y 0 up to 1.5.
            wall.transform.position = new Vector3(wallX, 0.75f, 0f);
            wall.AddComponent<BoxCollider2D>().size = new Vector2(1f, 1.5f);
            float highest = 0f;
            // The left operand records the highest y on each poll; the condition is met once the
            // enemy is more than 1 past the wall on its far side, e.g. beyond x 16.6 for a wall at
            // 15.6.
            Assert.True(Until(() => (highest = Mathf.Max(highest, clesh.transform.position.y)) > 0f && side * (clesh.transform.position.x - wallX) > 1f, 4f));
            // Higher than 3 shows it went over the 1.5-high wall, not through or around it.
            Assert.True(highest > 3f, $"jumped to {highest}");
            Assert.True(Until(() => clesh.IsGrounded && clesh.transform.position.y < 1.5f, 3f), "landed");
        }

        /// <summary>
        /// Renderer.material gives the renderer's own material instance, whose _Black colour shows
        /// the hit flash.
        /// </summary>
        static Material BodyMaterial(EnemyCore enemy) => Look(enemy).GetComponent<MeshRenderer>().material;

        [Fact]
        public void AShotGroundEnemyFlashesGivesChaseAndDiesLeavingItsBodyThatGoesAfterwards()
        {
            StartLevel("JunglePlanet_Forest", EngineHost.FrameTime);
            var clesh = Enemy<CleshController>(16f);
            // The UpdateManager above the enemy; its arrayCount is checked after the kill and
            // again after the body is gone.
            var driver = clesh.GetComponentInParent<UpdateManager>();
            WalkTo(3f);
            // The attack stick stays held until after the kill, so the fire goes on until then.
            EngineHost.Touch(AttackStick.x + Reach, AttackStick.y);   // fires to the right
            // 150 is its full health, so anything below means the first shot landed.
            Assert.True(Until(() => clesh.statsSystem.CurrentHealth < 150f, 4f));
            // Gray on _Black right after the hit is the flash; it is clear again once dead.
            Assert.Equal(Color.gray, BodyMaterial(clesh).GetColor("_Black"));
            // Being hit sends it after the player.
            Assert.Equal(EnemyStateLogic.MoveToTarget, State(clesh));
            // Counted before the kill, so the drop it leaves shows as exactly one more.
            int drops = UnityEngine.Object.FindObjectsOfType<DropPackage>().Length;
            Random.InitState(1);   // from here on, shots whose last one drops loot (its chance is a random draw)
            Assert.True(Until(() => clesh.IsDied, 3f));
            EngineHost.Release();
            EngineHost.Run(0.25f);
            // The flash colour is gone a quarter second after death.
            Assert.Equal(Color.clear, BodyMaterial(clesh).GetColor("_Black"));
            // A dead enemy is switched off, made kinematic and loses its feet collider, while the
            // animator plays its death.
            Assert.False(clesh.enabled);
            Assert.Equal(EnemyStateLogic.Deactivated, State(clesh));
            Assert.True(clesh.rigidbody2D.isKinematic);
            Assert.False(Field<CircleCollider2D>(clesh, "colliderInTheFeet").enabled);
            Assert.True(Look(clesh).GetBool("IsDie"));
            Assert.Equal(1, TableOfResults.Instance.GetTotalKills());
            // The player's voice clip right after the kill has a name starting with dog_remark.
            Assert.StartsWith("dog_remark", Field<AudioSource>(Player.playerSounds, "voiceSource").clip.name);
            Assert.Equal(drops + 1, UnityEngine.Object.FindObjectsOfType<DropPackage>().Length);
            // Two entries while the body remains.
            Assert.Equal(2, Field<int>(driver, "arrayCount"));
            EngineHost.Run(2.6f);
            // 2.6 seconds later the body's mesh is hidden.
            Assert.False(Look(clesh).GetComponent<MeshRenderer>().enabled, "evaporated");
            EngineHost.Run(0.5f);
            // A UnityEngine.Object converts to false once destroyed, so this shows the enemy
            // object is gone.
            Assert.False(clesh);
            Assert.Equal(1, Field<int>(driver, "arrayCount"));   // the manager drives the living one
        }

        [Fact]
        public void AGroundEnemyOutOfSightSleepsAndWakesWhenSeenAgain()
        {
            StartLevel("JunglePlanet_Forest", EngineHost.FrameTime);
            var clesh = Enemy<CleshController>(16f);
            WalkTo(-8f);   // the camera looks left of the player
            // Out of the camera's sight for a moment, it is switched off, kinematic and has no
            // anger zone.
            EngineHost.Run(1.5f);
            Assert.False(clesh.enabled);
            Assert.True(clesh.rigidbody2D.isKinematic);
            Assert.False(Zone(clesh).enabled);
            float x = clesh.transform.position.x;
            EngineHost.Run(1f);
            // Over a further second its x does not change at all.
            Assert.Equal(x, clesh.transform.position.x);
            WalkTo(0f);
            EngineHost.Run(0.5f);
            Assert.True(clesh.enabled);
            Assert.False(clesh.rigidbody2D.isKinematic);
            Assert.True(Zone(clesh).enabled);
            // Back in sight, it moves again from where it stopped.
            Assert.NotEqual(x, clesh.transform.position.x);
        }

        // ---- the Clesh ----

        [Fact]
        public void ACleshChasesThePlayerInItsZoneBitesInReachAndChasesAgainWhenItGetsAway()
        {
            StartLevel("JunglePlanet_Forest", EngineHost.FrameTime);
            var clesh = Enemy<CleshController>(16f);
            // The zone's size before the player comes in, to compare with its enlarged size.
            Vector2 zone = Zone(clesh).size;
            EngineHost.Touch(MoveStick.x + Reach, MoveStick.y);
            // Any state other than searching means it noticed the player.
            Assert.True(Until(() => State(clesh) != EnemyStateLogic.SearchTarget, 4f));   // the player steps into its zone
            EngineHost.Release();
            Assert.Equal(Color.white, Field<SpriteRenderer>(clesh, "attentionLabel").color);
            // While the player is in, the zone is 1.3 times its size.
            Assert.Equal(zone * 1.3f, Zone(clesh).size);
            Assert.True(Until(() => Look(clesh).GetBool("IsAttack"), 3f));
            // The bite begins when the two are 3.8 to 4 apart.
            Assert.InRange((clesh.transform.position - Player.transform.position).magnitude, 3.8f, 4f);
            float health = Health;
            EngineHost.Run(4f);
            // Over 4 seconds that is 5 bites; the bounds run from 4 bites at 4.5 up to 5 bites at
            // 11.
            Assert.InRange(health - Health, 4 * 4.5f, 5 * 11f);   // 5 each 0.8 s, give or take a tenth, or doubled
            Assert.Equal(EnemyStateLogic.AttackTarget, State(clesh));

            // The player runs left, out of biting reach.
            EngineHost.Touch(MoveStick.x - Reach, MoveStick.y);
            // Within a second it stops biting and runs after the player.
            Assert.True(Until(() => State(clesh) == EnemyStateLogic.MoveToTarget, 1f));
            Assert.False(Look(clesh).GetBool("IsAttack"));
            Assert.True(Look(clesh).GetBool("IsRunBool"));
        }

        [Fact]
        public void AKickStunsAGroundEnemyForASecondAndKnocksItAway()
        {
            StartLevel("JunglePlanet_Forest", EngineHost.FrameTime);
            var clesh = Enemy<CleshController>(16f);
            // The effect object shown above its head while stunned.
            GameObject stars = Field<GameObject>(clesh, "stunnedEffect");
            EngineHost.Touch(MoveStick.x + Reach, MoveStick.y);
            Assert.True(Until(() => clesh.IsStunned, 6f));   // the player kicks what is in its reach each second
            EngineHost.Release();
            Assert.True(stars.activeSelf);
            Assert.True(Look(clesh).GetBool("IsStunned"));
            Assert.InRange(150f - clesh.statsSystem.CurrentHealth, 27f, 66f);   // the kick's 30, +-10 %, or doubled
            // The kick throws it right, faster than 10 units a second.
            Assert.True(clesh.rigidbody2D.velocity.x > 10f, "knocked away");
            // Its update is not needed while stunned.
            Assert.False(clesh.IsRequiredUpdate());
            // 1.05 seconds lets the one-second stun end with a frame to spare.
            EngineHost.Run(1.05f);
            Assert.False(clesh.IsStunned);
            Assert.False(stars.activeSelf);
            Assert.False(Look(clesh).GetBool("IsStunned"));
        }

        // ---- a weapon's hit on an enemy ----

        [Fact]
        public void AFlamethrowerHitTintsAnEnemyAndSetsItOnFireUntilTheEffectEnds()
        {
            StartLevel("IcePlanet_Part2", EngineHost.FrameTime);
            // Unlocked first and then equipped, so the attack stick fires the flamethrower.
            SaveManager.UnlockWeapon(AttackType.Flamethrower);
            SaveManager.EquipWeapon(AttackType.Flamethrower);
            var titan = Enemy<EnemyTitanController>(20f);
            WalkTo(3f);
            // The transform under which hit effects are placed on this enemy; its children show
            // which effect plays.
            Transform effects = titan.GetComponent<AttackEffectEntity>().effectPosition;
            EngineHost.Touch(AttackStick.x + Reach, AttackStick.y);
            // Health under 800 marks the first hit of the flame.
            Assert.True(Until(() => titan.statsSystem.CurrentHealth < 800f, 8f));
            EngineHost.Release();
            // The Color32 is converted to Color so it compares with the skin colour read as a
            // Color.
            Assert.Equal((Color)new Color32(0xff, 0xb4, 0xb4, 0xff), Skin(titan));
            Assert.Equal("Flamethrower_Hit(Clone)", effects.GetChild(0).name);
            float health = titan.statsSystem.CurrentHealth;
            EngineHost.Run(1f);
            // After the release it still loses health, from burning.
            Assert.True(titan.statsSystem.CurrentHealth < health, "burning");
            EngineHost.Run(2f);
            // Three seconds after the release the tint is gone.
            Assert.Equal(Color.white, Skin(titan));
            // One more frame before the effect object is gone from under the effect position.
            EngineHost.Frame();
            Assert.Equal(0, effects.childCount);
        }

        // ---- the soldier (IcePlanet_BunkerPart1, walking within 14 and 22) ----

        static ParticleSystem Bullets(Component gun) =>
            gun.GetComponentsInChildren<ParticleSystem>().Single(p => p.GetComponent<BulletsParticleControll>());

        [Fact]
        public void ASoldierNoticesThePlayerAndAfterTwoSecondsFiresBurstsAtIt()
        {
            StartLevel("IcePlanet_BunkerPart1", EngineHost.FrameTime);
            var soldier = Enemy<EnemySoldierController>(18f);
            Vector2 zone = Zone(soldier).size;
            EngineHost.Touch(MoveStick.x + Reach, MoveStick.y);
            Assert.True(Until(() => State(soldier) != EnemyStateLogic.SearchTarget, 8f));
            EngineHost.Release();
            // Stopped, not chasing: it stands while it pays attention.
            Assert.Equal(EnemyStateLogic.Stopped, State(soldier));
            Assert.True(Look(soldier).GetBool("AttentionBool"));
            Assert.Equal(Color.white, Field<SpriteRenderer>(soldier, "attentionLabel").color);
            Assert.Equal(zone * 1.3f, Zone(soldier).size);
            Assert.False(soldier.rendererHandler.IsRotatedRight);   // it faces the player
            // The time it noticed the player and the player's health then, for the delay and
            // damage checks.
            float noticed = Time.time, health = Health;
            Assert.True(Until(() => State(soldier) == EnemyStateLogic.AttackTarget, 2.5f));
            // Two seconds after noticing, give or take 0.05.
            Assert.InRange(Time.time - noticed, 1.95f, 2.05f);
            Assert.True(Look(soldier).GetBool("IsAttack"));
            EngineHost.Frame();
            Assert.True(Bullets(soldier).isPlaying);
            // One frame into the burst no bullet has landed yet.
            Assert.Equal(100f, Health);
            EngineHost.Run(2f);
            // The bounds run from 3 hits at 3.6 up to 9 hits at 8.8.
            Assert.InRange(health - Health, 3 * 3.6f, 9 * 8.8f);   // its bullets hit the player, 4 each

            WalkTo(Player.transform.position.x - 9f);   // out of its zone: it runs after the player
            Assert.Equal(EnemyStateLogic.MoveToTarget, State(soldier));
            Assert.True(Look(soldier).GetBool("IsFastRunBool"));
            // Running after the player, its speed is 2 * 2.6 = 5.2.
            Assert.Equal(2f * 2.6f, soldier.movementSpeed, 3);
            // Once the player is out, the zone is back to its first size.
            Assert.Equal(zone, Zone(soldier).size);
        }

        [Fact]
        public void AShotSoldierRunsAtThePlayerFiringSingleShots()
        {
            StartLevel("IcePlanet_BunkerPart1", EngineHost.FrameTime);
            var soldier = Enemy<EnemySoldierController>(18f);
            WalkTo(3f);
            GameObject bullets = Player.attackSystem.GetComponentInChildren<BulletsParticleControll>().gameObject;
            // SendMessage calls OnParticleCollision on the player's bullets with the soldier's
            // object, as a bullet landing on it.
            bullets.SendMessage("OnParticleCollision", soldier.gameObject);   // a bullet from afar
            Assert.Equal(EnemyStateLogic.MoveToTarget, State(soldier));
            Assert.True(Look(soldier).GetBool("IsFastRunBool"));
            Assert.Equal(2f * 2.6f, soldier.movementSpeed, 3);
            int shots = 0;
            bool firing = false;
            // 150 frames, two and a half seconds at a sixtieth each, room for 2 or 3 shots 1.5
            // seconds apart.
            for (int frame = 0; frame < 150; frame++)
            {
                EngineHost.Frame();
                // A shot is counted on the frame its bullets start playing after a frame they did
                // not.
                if (Bullets(soldier).isPlaying && !firing) shots++;
                firing = Bullets(soldier).isPlaying;
                if (frame == 45) Assert.InRange(soldier.rigidbody2D.velocity.x, -2f * 2.6f, -4.9f);   // it runs at the player between shots
            }
            Assert.InRange(shots, 2, 3);   // one each 1.5 s
            // Its bullets do not loop: each shot is a single one.
            Assert.False(Bullets(soldier).loop);
        }

        // ---- the titan (IcePlanet_Part2, walking within 15 and 25) ----

        [Fact]
        public void ATitanAtItsLimitFiresItsTwoGunsInTurn()
        {
            StartLevel("IcePlanet_Part2", EngineHost.FrameTime);
            var titan = Enemy<EnemyTitanController>(20f);
            WalkTo(9f);   // in its zone, beyond its push
            Assert.True(Until(() => State(titan) == EnemyStateLogic.AttackTarget, 6f));
            // Its x rounds to 15, the lower limit it may not pass.
            Assert.Equal(15f, titan.transform.position.x, 0);   // it stopped at its limit
            // One bullet system per hand, found under the children named Hand1 and Hand2.
            ParticleSystem[] hands = { Bullets(titan.transform.Find("Hand1")), Bullets(titan.transform.Find("Hand2")) };
            var shots = new System.Collections.Generic.List<(int hand, float time)>();
            bool[] firing = new bool[2];
            for (int frame = 0; frame < 5 * 60; frame++)
            {
                EngineHost.Frame();
                for (int i = 0; i < 2; i++)
                {
                    // Each start of a hand's bullets is stored with its hand number and the time.
                    if (hands[i].isPlaying && !firing[i]) shots.Add((i + 1, Time.time));
                    firing[i] = hands[i].isPlaying;
                }
            }
            // Six or seven shots in 5 * 60 frames.
            Assert.InRange(shots.Count, 6, 7);
            for (int i = 1; i < shots.Count; i++)
            {
                // The hands always alternate, and the gap after hand 1 (about 0.6 s) differs from
                // the gap after hand 2 (about 0.9 s); with precision 1 both are compared rounded
                // to one decimal, so a pair takes about 1.5 s.
                Assert.NotEqual(shots[i - 1].hand, shots[i].hand);
                Assert.Equal(shots[i - 1].hand == 1 ? 0.6059f : 0.9088f, shots[i].time - shots[i - 1].time, 1);
            }
            Assert.True(Health < 100f, "hit by its bullets");
        }

        [Fact]
        public void ATitanPushesANearPlayerAwayAndWalksOnAfterThePush()
        {
            StartLevel("IcePlanet_Part2", EngineHost.FrameTime);
            var titan = Enemy<EnemyTitanController>(20f);
            EngineHost.Touch(MoveStick.x + Reach, MoveStick.y);
            // The Idle state marks the start of the push.
            Assert.True(Until(() => State(titan) == EnemyStateLogic.Idle, 8f));   // the push begins
            EngineHost.Release();
            float push = Time.time;
            // The push starts with the player within 4.5 of the titan; squared magnitude is
            // compared with 4.5 squared.
            Assert.True((titan.transform.position - Player.transform.position).sqrMagnitude < 4.5f * 4.5f);
            Assert.True(Look(titan).GetCurrentAnimatorStateInfo(0).IsName("PushTrig"));
            Assert.True(Until(() => Player.IsStunned, 0.3f));
            // The player is stunned 0.15 to 0.25 s into the push.
            Assert.InRange(Time.time - push, 0.15f, 0.25f);
            Assert.True(Until(() => Player.rigidbody2D.velocity.x < -10f, 0.5f));
            // The throw comes about half a second into the push.
            Assert.InRange(Time.time - push, 0.45f, 0.55f);
            Assert.Equal(-15f, Player.rigidbody2D.velocity.x, 1);
            // It throws the player left at 15 and up at 9 to 10.
            Assert.InRange(Player.rigidbody2D.velocity.y, 9f, 10f);
            EngineHost.Run(0.5f);
            Assert.False(Field<bool>(titan, "isMove"));   // it stands while it pushes
            Assert.True(Until(() => !Player.IsStunned, 0.5f));
            // The player's stun ends 1.3 to 1.4 s after the push began.
            Assert.InRange(Time.time - push, 1.3f, 1.4f);
            Assert.True(Until(() => Field<bool>(titan, "isMove"), 0.2f), "walks on");   // told by its animator's walk
            Assert.True(Look(titan).GetCurrentAnimatorStateInfo(0).IsName("Run"));
            // The field name is read as it stands; its audio plays while the titan walks.
            Assert.True(Field<AudioSource>(titan, "runningAudioSourc").isPlaying);
        }

        // ---- the defender (WaterPlanet_Start, walking within 13 and 23) ----

        [Fact]
        public void ADefenderZapsThePlayerGrabsItUntilThePlayerTapsFreeThenLiesStunnedAndChasesAgain()
        {
            StartLevel("WaterPlanet_Start", EngineHost.FrameTime);
            var defender = Enemy<EnemyDefenderController>(18f);
            // The lightning bolt the defender zaps with; IsActive shows a zap.
            var bolt = Field<LightningBoltScript>(defender, "lightningAttack");
            EngineHost.Touch(MoveStick.x + Reach, MoveStick.y);
            Assert.True(Until(() => bolt.IsActive, 6f));   // within 6 m, a zap
            EngineHost.Release();
            Assert.True(Health < 100f);
            // After the zap it goes after the player.
            Assert.Equal(EnemyStateLogic.MoveToTarget, State(defender));

            Transform grab = Field<Transform>(defender, "grabTargetPosition");
            Assert.True(Until(() => Player.transform.parent == grab, 3f));   // within 4 m, it grabs the player
            Assert.Equal(EnemyStateLogic.AttackTarget, State(defender));
            Assert.True(Player.IsStunned);
            // The progress bar shown while the player is held.
            Assert.True(PlatformerUI.Instance.progressBar.gameObject.activeSelf);
            Assert.Equal(0f, defender.statsSystem.TakeDamage(50f));   // it can't be hurt while it holds the player
            float health = Health;
            EngineHost.Run(4 * 0.46f);
            // The bounds run from 4 hits at 5.4 up to 4 hits at 13.2.
            Assert.InRange(health - Health, 4 * 5.4f, 4 * 13.2f);   // 6 each 0.46 s, give or take a tenth, or doubled

            // At most 12 taps, stopping as soon as the player is no longer under the grab point.
            for (int i = 0; i < 12 && Player.transform.parent == grab; i++) Tap();   // the player breaks free
            float freed = Time.time;
            EngineHost.Run(0.3f);
            Assert.Null(Player.transform.parent);
            Assert.False(Player.IsStunned);
            Assert.False(PlatformerUI.Instance.progressBar.gameObject.activeSelf);
            // Freed, the defender stops and plays its stunned animation.
            Assert.Equal(EnemyStateLogic.Stopped, State(defender));
            Assert.True(Look(defender).GetCurrentAnimatorStateInfo(0).IsName("StunedTrig"));
            EngineHost.Run(3f);
            // Three seconds later its wake-up animation plays.
            Assert.True(Look(defender).GetCurrentAnimatorStateInfo(0).IsName("WakeUpTrig"));
            Assert.True(Until(() => State(defender) == EnemyStateLogic.MoveToTarget, 2f));
            Assert.InRange(Time.time - freed, 4.8f, 5.1f);   // down 3 s, then 1.7 s to get up
            Assert.True(Field<bool>(defender, "isMove"));
        }

        // ---- the ram wheel (LavaPlanet_Start, patrolling within 14 and 26) ----

        [Fact]
        public void ARamWheelChargesFasterAndFasterRamsThePlayerAwayAndBlowsUpWhenItDies()
        {
            StartLevel("LavaPlanet_Start", EngineHost.FrameTime);
            var wheel = Enemy<EnemyRamWheelController>(20f);
            EngineHost.Touch(MoveStick.x + Reach, MoveStick.y);
            Assert.True(Until(() => State(wheel) == EnemyStateLogic.AttackTarget, 6f));
            EngineHost.Release();
            // Its charging speed when the charge begins.
            float speed = Field<float>(wheel, "currSpeed");
            EngineHost.Run(0.2f);
            // 0.2 s at +3 a second adds 0.6, compared to one decimal.
            Assert.Equal(speed + 0.2f * 3f, Field<float>(wheel, "currSpeed"), 1);   // +3 a second
            // Its leftward velocity is beyond the starting speed, so it charges left at the
            // player.
            Assert.True(wheel.rigidbody2D.velocity.x < -speed, "charging at the player");
            speed = Field<float>(wheel, "currSpeed");
            GameObject bullets = Player.attackSystem.GetComponentInChildren<BulletsParticleControll>().gameObject;
            // A bullet hit sent as in the soldier test.
            bullets.SendMessage("OnParticleCollision", wheel.gameObject);
            // One hit leaves it 0.7 of its speed.
            Assert.Equal(speed * 0.7f, Field<float>(wheel, "currSpeed"), 3);   // a hit slows it down

            Assert.True(Until(() => State(wheel) == EnemyStateLogic.Stopped, 3f));   // it rams the player
            // Damage from 13.5 to 33, i.e. 15 less a tenth up to 15 plus a tenth doubled.
            Assert.InRange(100f - Health, 13.5f, 33f);
            // The ram throws the player left at 15 and up at 10.
            Assert.Equal(new Vector2(-15f, 10f), Player.rigidbody2D.velocity);
            Assert.True(Player.IsStunned);
            Assert.True(wheel.rigidbody2D.velocity.x > 0f, "it bounces back");
            // Health and time just after the ram, to measure the blast and the stun.
            float rammed = Health, time = Time.time;
            wheel.statsSystem.TakeDamagePercent(1f);   // killed right there: it blows up beside the player
            // The blast deals the same range again.
            Assert.InRange(rammed - Health, 13.5f, 33f);
            // Dead, its wheel sprite is hidden.
            Assert.False(Field<SpriteRenderer>(wheel, "wheelSprite").enabled);
            Assert.True(Until(() => !Player.IsStunned, 1f));
            // The player's stun ends 0.75 to 0.85 s after the ram.
            Assert.InRange(Time.time - time, 0.75f, 0.85f);
        }

        // ---- the drones: a gun drone of LavaPlanet_Part2 at (15, 5), the lightning drones' pool of StonePlanet_Underground ----

        [Fact]
        public void AGunDroneFollowsAndShootsThePlayerInItsZoneAndFliesBackWhenThePlayerLeaves()
        {
            StartLevel("LavaPlanet_Part2", EngineHost.FrameTime);
            var drone = Enemy<EnemyFlyDroneCasing>(15f);
            EngineHost.Touch(MoveStick.x + Reach, MoveStick.y);
            // The state turns to attack as the player comes into its zone.
            Assert.True(Until(() => State(drone) == EnemyStateLogic.AttackTarget, 4f));
            EngineHost.Release();
            float seen = Time.time;
            // The drone's own AudioSource plays once it sees the player.
            Assert.True(drone.GetComponent<AudioSource>().isPlaying, "its alarm");
            Assert.Equal(Color.white, Field<SpriteRenderer>(drone, "attentionLabel").color);
            EngineHost.Frame();
            // Negative x and y velocity: it flies down and left toward the player.
            Assert.True(drone.rigidbody2D.velocity.x < 0f && drone.rigidbody2D.velocity.y < 0f, "it flies at the player");
            ParticleSystem bullets = Bullets(drone);
            Assert.True(Until(() => bullets.isPlaying, 2f));
            Assert.InRange(Time.time - seen, 1.45f, 1.55f);   // its first shot
            // The burst ends and a next one starts within a second.
            Assert.True(Until(() => !bullets.isPlaying, 1f));
            Assert.True(Until(() => bullets.isPlaying, 1f));
            Assert.True(Until(() => Health < 100f, 2f), "shot");

            WalkTo(-1f);
            // WalkTo(-1) took the player out, so it is searching again.
            Assert.Equal(EnemyStateLogic.SearchTarget, State(drone));
            EngineHost.Run(3f);
            // Three seconds later it is within 0.3 of (15, 5).
            Assert.True((drone.transform.position - new Vector3(15f, 5f, 0f)).magnitude < 0.3f, "back where it was");
        }

        [Fact]
        public void ABombedDroneFallsWhileStunnedAndFliesAgainAfterwards()
        {
            StartLevel("LavaPlanet_Part2", EngineHost.FrameTime);
            // One bomb is saved and the level restarted, so the bomb slot has a bomb to throw.
            SaveManager.SetTotalBombshels(1);
            SaveManager.SaveData();
            Fixture.Restart("LavaPlanet_Part2");
            // A second for the restarted level to settle before its drone is looked up.
            EngineHost.Run(1f);
            var drone = Enemy<EnemyFlyDroneCasing>(15f);
            // Clicking the bomb slot throws the bomb.
            EngineHost.Click(EngineHost.FindPath("BombSlot"));
            Assert.True(Until(() => drone.IsStunned, 3f));
            float stunned = Time.time;
            // 120 is its full health; less shows the blast hurt it.
            Assert.True(drone.statsSystem.CurrentHealth < 120f);
            // Gravity scale 3 while stunned makes it fall; it is 0 again once it flies.
            Assert.Equal(3f, drone.rigidbody2D.gravityScale);
            Assert.True(Until(() => drone.transform.position.y < 1f, 2f), "fell to the ground");
            Assert.True(Until(() => !drone.IsStunned, 3f));
            // The stun lasts three seconds, give or take 0.05.
            Assert.InRange(Time.time - stunned, 2.95f, 3.05f);
            Assert.Equal(0f, drone.rigidbody2D.gravityScale);
        }

        /// <summary>
        /// true includes inactive drones, so dead and pooled ones are counted too.
        /// </summary>
        static EnemyFlyCore[] Drones(EnemyFlyDronesPoolManager pool) => pool.GetComponentsInChildren<EnemyFlyCore>(true);

        [Fact]
        public void ADronePoolSendsAWaveOutOfItsPipeReusesDeadDronesAndTellsWhenAllAreDead()
        {
            StartLevel("StonePlanet_Underground", EngineHost.FrameTime);
            var pool = UnityEngine.Object.FindObjectOfType<EnemyFlyDronesPoolManager>();
            int allDead = 0;
            // Counts how often the pool reports all drones dead.
            pool.OnDieAllDrones += () => allDead++;
            WalkTo(12f);
            // The pool starts with 2 drones, none alive.
            Assert.Equal(2, Drones(pool).Length);
            Assert.DoesNotContain(Drones(pool), d => d.IsNowAlive());

            pool.ActivateDrone(3);   // as a turret or a boss calls it
            EnemyFlyCore first = Drones(pool).Single(d => d.IsNowAlive());
            // A drone comes out at (20, 8), the top of its pipe.
            Assert.Equal(new Vector3(20f, 8f, 0f), first.transform.position);
            EngineHost.Run(0.5f);
            Assert.Equal(20f, first.transform.position.x, 3);   // down its pipe
            // After half a second it is about 2 lower, moving down 4 a second.
            Assert.Equal(8f - 0.5f * 4f, first.transform.position.y, 0);
            // Three are alive within 1.5 s of asking for 3.
            Assert.True(Until(() => Drones(pool).Count(d => d.IsNowAlive()) == 3, 1.5f));
            // With only 2 in the pool, a third is made.
            Assert.Equal(3, Drones(pool).Length);   // one more made

            Assert.True(Until(() => Health < 100f, 3f), "zapped");
            Assert.Equal(EnemyStateLogic.AttackTarget, State(first));
            Assert.True(Field<LightningBoltScript>(first, "lightningBolt").IsActive);
            // It zaps from within 4 of the player.
            Assert.True((first.transform.position - Player.transform.position).magnitude < 4f);

            pool.DeactivateAllDrones();
            // Deactivating all drones reports it once.
            Assert.Equal(1, allDead);
            EngineHost.Run(1.6f);
            // 1.6 seconds later every drone object is inactive.
            Assert.DoesNotContain(Drones(pool), d => d.gameObject.activeSelf);
            Assert.True(UnityEngine.Object.FindObjectOfType<ParticlePoolManager>().GetComponentInChildren<ParticleInPool>());   // their deaths

            pool.ActivateDrone(2);
            EngineHost.Run(1f);
            // Two alive after asking for 2.
            Assert.Equal(2, Drones(pool).Count(d => d.IsNowAlive()));
            // Still 3 in all: the dead ones are used again rather than new ones made.
            Assert.Equal(3, Drones(pool).Length);   // the dead ones back
            // A reused drone comes back at full health.
            Assert.Equal(100f, Drones(pool).First(d => d.IsNowAlive()).statsSystem.CurrentHealth);
        }

        // ---- the spawner (JunglePlanet_Cave: up to 2 Clesh, one each 3 s, within 39 and 51) ----

        [Fact]
        public void ASpawnerKeepsItsEnemiesAliveUpToItsMaximumBringingTheDeadOnesBack()
        {
            StartLevel("JunglePlanet_Cave", EngineHost.FrameTime);
            var nest = UnityEngine.Object.FindObjectOfType<EnemySpawner>();
            Transform enemies = GameObject.Find("CleshNest Enemies").transform;
            // One enemy out at the start.
            Assert.Equal(1, enemies.childCount);
            var first = enemies.GetChild(0).GetComponent<CleshController>();
            Assert.Equal(new ConstraintCoord(39f, 51f), first.holdLimits);
            // It comes out at 45, the middle of 39 and 51.
            Assert.Equal(45f, first.transform.position.x, 1);
            Assert.True(first.IsStunned);
            Assert.Equal(EnemyStateLogic.MoveToTarget, State(first));   // out for the player
            // Its stun wears off after about a second.
            EngineHost.Run(1.05f);
            Assert.False(first.IsStunned);
            EngineHost.Run(2f);
            // The second one is out about 3 s after the first.
            Assert.Equal(2, enemies.childCount);
            EngineHost.Run(3f);
            // Three seconds more and still only 2.
            Assert.Equal(2, enemies.childCount);   // its maximum

            // Killed outright, the whole health taken at once.
            first.statsSystem.TakeDamagePercent(1f);
            Assert.True(Until(() => !first.IsNowAlive(), 3.1f));   // its body goes after 3 s
            Assert.False(first.gameObject.activeSelf);
            Assert.True(Until(() => first.IsNowAlive(), 3f));   // then it is the next one out
            // Still 2 children: the dead one is the one that came back.
            Assert.Equal(2, enemies.childCount);
            // It comes back reset: enabled, alive, 150 health, not kinematic, colliders and zone
            // on, no death flag, its mesh shown.
            Assert.True(first.enabled && !first.IsDied);
            Assert.Equal(150f, first.statsSystem.CurrentHealth);
            Assert.False(first.rigidbody2D.isKinematic);
            Assert.True(Field<CircleCollider2D>(first, "colliderInTheFeet").enabled);
            Assert.True(Zone(first).enabled);
            Assert.False(Look(first).GetBool("IsDie"));
            Assert.True(Look(first).GetComponent<MeshRenderer>().enabled);
            Assert.Equal(EnemyStateLogic.MoveToTarget, State(first));
            EngineHost.Run(1f);
            // A second later it stands on the ground above y 0.5.
            Assert.True(first.IsGrounded && first.transform.position.y > 0.5f, "on the ground");

            Tap();   // a touch now and then: the game pauses itself when left untouched
            // With IsSpawned false the dead enemy is not brought back; 7 s later it is still not
            // alive.
            nest.IsSpawned = false;
            first.statsSystem.TakeDamagePercent(1f);
            EngineHost.Run(7f);
            Assert.False(first.IsNowAlive());
        }

        // ---- the portals ----

        [Fact]
        public void AOneTimePortalSpawnsItsEnemiesWhenThePlayerEntersAndIsGoneOnceTheyAreDead()
        {
            StartLevel("StonePlanet_Outdoors", EngineHost.FrameTime);
            var portal = Enemy<EnemyPortalSpawn>(28f);
            var driver = portal.GetComponentInParent<UpdateManager>();
            EnemyCore[] inside = portal.GetComponentsInChildren<EnemyCore>(true);
            // Two enemies wait inside the portal, both inactive.
            Assert.Equal(2, inside.Length);
            Assert.DoesNotContain(inside, e => e.gameObject.activeSelf);
            int spawns = 0;
            // Counts the portal's spawns.
            portal.OnSpawn += () => spawns++;
            EngineHost.Touch(MoveStick.x + Reach, MoveStick.y);
            Assert.True(Until(() => spawns == 1, 4f));
            EngineHost.Release();
            // The portal's collider is gone after its one spawn.
            Assert.Null(portal.GetComponent<Collider2D>());
            // Each enemy shows a PortalSpawn effect under its effect position.
            Assert.All(inside, e => Assert.Equal("PortalSpawn(Clone)", e.GetComponent<AttackEffectEntity>().effectPosition.GetChild(0).name));
            // About a second after the spawn both are active and alive.
            EngineHost.Run(1.05f);
            Assert.All(inside, e => Assert.True(e.IsNowAlive() && e.gameObject.activeSelf));
            // Their x rounded to 27 and 29, in the order the children are found.
            Assert.Equal(new[] { 27f, 29f }, inside.Select(e => Mathf.Round(e.transform.position.x)));   // where they stood
            Assert.All(inside, e => Assert.Equal(new ConstraintCoord(25f, 31f), ((EnemyGroundCore)e).holdLimits));
            Assert.All(inside, e => Assert.NotEqual(EnemyStateLogic.SearchTarget, State(e)));   // after the player at once
            // Just out, the first one's skin alpha is under 0.2.
            Assert.True(Skin(inside[0]).a < 0.2f, "fading in");
            EngineHost.Run(1f);
            // A second later its skin is fully white.
            Assert.Equal(Color.white, Skin(inside[0]));
            // Three entries: the portal and its two enemies.
            Assert.Equal(3, Field<int>(driver, "arrayCount"));

            foreach (var e in inside) e.statsSystem.TakeDamagePercent(1f);
            // 3.1 s lets the bodies go.
            EngineHost.Run(3.1f);
            Assert.False(portal.IsNowAlive());
            Assert.Equal(2, Field<int>(driver, "arrayCount"));   // its manager drops it
        }

        [Fact]
        public void AReappearingPortalArmsAgainTwelveSecondsAfterItsEnemiesDie()
        {
            StartLevel("WaterPlanet_Part2", EngineHost.FrameTime);
            var portal = Enemy<EnemyPortalSpawn>(24f);
            var wheel = portal.GetComponentInChildren<EnemyRamWheelController>(true);
            Assert.False(wheel.gameObject.activeSelf);   // it hid itself
            EngineHost.Touch(MoveStick.x + Reach, MoveStick.y);
            // Its collider is switched off, not removed, once the player comes in.
            Assert.True(Until(() => !portal.GetComponent<Collider2D>().enabled, 4f));
            EngineHost.Release();
            EngineHost.Run(1.05f);
            // Without true only active enemies are found: the two it just spawned.
            EnemyCore[] inside = portal.GetComponentsInChildren<EnemyCore>();
            Assert.Equal(2, inside.Length);
            Assert.Contains(wheel, inside);
            foreach (var e in inside) e.statsSystem.TakeDamagePercent(1f);
            EngineHost.Run(7f);
            Tap();   // a touch now and then: the game pauses itself when left untouched
            // 7 s plus 7.9 s is 14.9 s after the deaths, 3.1 for the bodies and 11.8 more; the
            // collider is still off then, and 0.3 s later it is on.
            EngineHost.Run(3.1f + 11.8f - 7f);
            Assert.False(portal.GetComponent<Collider2D>().enabled);
            Assert.True(portal.IsNowAlive());
            EngineHost.Run(0.3f);
            Assert.True(portal.GetComponent<Collider2D>().enabled);
            // The player walks 6 to the left and back, so the portal sees the player come in
            // again.
            WalkTo(Player.transform.position.x - 6f);
            WalkTo(24f);   // the player comes again: so do they
            EngineHost.Run(1.05f);
            Assert.All(inside, e => Assert.True(e.IsNowAlive() && !e.IsDied));
        }

        // ---- eggs and cocoons (JunglePlanet_Tree: a cocoon hanging at 14, an egg at 24 whose nest holds 2 Clesh; the
        // level's bramble at 20 between) ----

        [Fact]
        public void AnEggHatchesACleshWhenBumpedIntoAndTenSecondsAfterItIsLaidAgain()
        {
            StartLevel("JunglePlanet_Tree", EngineHost.FrameTime);
            var egg = Enemy<CleshEgg>(24f);
            // The hatched Clesh are placed under this transform.
            Transform hatched = GameObject.Find("EggClesh Enemies").transform;
            WalkTo(16f);   // past the rotten log
            // The move stick stays held right through both jumps until the egg breaks.
            EngineHost.Touch(MoveStick.x + Reach, MoveStick.y);
            EngineHost.Click(EngineHost.FindPath("JumpButton"));   // over the bramble, a jump and a double jump
            // Two tenths of a second between the jump and the double jump.
            EngineHost.Run(0.2f);
            EngineHost.Click(EngineHost.FindPath("JumpButton"));
            Assert.True(Until(() => egg.IsDied, 6f));
            EngineHost.Release();
            // Time the egg broke, to measure the hatching.
            float hatching = Time.time;
            Assert.True(egg.animator.GetBool("IsDie"));
            Assert.False(egg.entityCollider.enabled);
            Assert.True(Until(() => hatched.childCount == 1, 0.8f));
            // The Clesh hatches about 0.7 s after the egg breaks.
            Assert.InRange(Time.time - hatching, 0.65f, 0.75f);
            var clesh = hatched.GetComponentInChildren<CleshController>();
            float x = egg.transform.position.x;
            Assert.Equal(x, clesh.transform.position.x, 3);
            // The hatched Clesh walks within 2 either side of the egg's x.
            Assert.Equal(new ConstraintCoord(x - 2f, x + 2f), clesh.holdLimits);
            Assert.NotEqual(EnemyStateLogic.SearchTarget, State(clesh));
            EngineHost.Run(2f);
            // Two seconds on, the broken egg object is inactive.
            Assert.False(egg.gameObject.activeSelf);

            egg.Activate(new Vector3(32f, 1f, 0f));   // laid again, as the Jungle boss does
            // A tap before the long wait keeps the game from pausing.
            Tap();
            EngineHost.Run(9.85f);
            // At 9.85 s it has not hatched yet.
            Assert.False(egg.IsDied);
            EngineHost.Run(0.9f);
            // By 10.75 s a second Clesh is out.
            Assert.Equal(2, hatched.childCount);
            ConstraintCoord limits = hatched.GetChild(1).GetComponent<CleshController>().holdLimits;
            Assert.Equal(4f, limits.max - limits.min, 3);   // around where the egg lay
            // The limits' middle is min + 2; it lies between 31 and 35 around where the egg was
            // laid at 32.
            Assert.InRange(limits.min + 2f, 31f, 35f);
        }

        [Fact]
        public void ABombBreaksAnEggWithoutAClesh()
        {
            StartLevel("JunglePlanet_Tree", EngineHost.FrameTime);
            // One bomb is saved and the level restarted, as in the drone bomb test.
            SaveManager.SetTotalBombshels(1);
            SaveManager.SaveData();
            Fixture.Restart("JunglePlanet_Tree");
            EngineHost.Run(1f);
            var egg = Enemy<CleshEgg>(24f);
            WalkTo(18f);   // past the cocoon
            EngineHost.Click(EngineHost.FindPath("BombSlot"));
            Assert.True(Until(() => egg.IsDied, 3f));
            EngineHost.Run(3f);
            Assert.False(egg.gameObject.activeSelf);
            // No Clesh comes out of an egg broken by the bomb.
            Assert.Equal(0, GameObject.Find("EggClesh Enemies").transform.childCount);
        }

        [Fact]
        public void ACocoonTakesDamageOnlyInSightAndBreaksOpenWhenKilled()
        {
            StartLevel("JunglePlanet_Tree", EngineHost.FrameTime);
            var cocoon = Enemy<CocoonController>(14f);
            var stats = cocoon.GetComponent<StatsSystem>();
            // At -8 the cocoon at 14 is out of the camera's sight.
            WalkTo(-8f);
            EngineHost.Run(0.2f);
            // Out of sight, TakeDamage returns 0 and its health stays at 150.
            Assert.Equal(0f, stats.TakeDamage(50f));
            Assert.Equal(150f, stats.CurrentHealth);
            WalkTo(2f);
            // Back in sight at 2, the same hit does damage.
            Assert.True(stats.TakeDamage(50f) > 0f);
            stats.TakeDamagePercent(1f);
            // Killed, every circle collider on it is off, the Alive child hidden and the Dead
            // child shown in its isDead state.
            Assert.All(cocoon.GetComponents<CircleCollider2D>(), c => Assert.False(c.enabled));
            Assert.False(cocoon.transform.Find("Alive").gameObject.activeSelf);
            Transform dead = cocoon.transform.Find("Dead");
            Assert.True(dead.gameObject.activeSelf);
            Assert.True(dead.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("isDead"));
        }

        // ---- the anger zone (the cocoon's: 8 by 4 under it) ----

        [Fact]
        public void AnAngerZoneTellsThePlayerComingInAndGoingOutAndIsLargerWhileThePlayerIsIn()
        {
            StartLevel("JunglePlanet_Tree", EngineHost.FrameTime);
            var zone = UnityEngine.Object.FindObjectOfType<AngerZoneController>();
            var box = zone.GetComponent<BoxCollider2D>();
            // The label shown while the player is in the zone.
            var label = Field<SpriteRenderer>(zone, "attentionLabelSpriteRenderer");
            int entered = 0, left = 0;
            zone.OnEnter += () => entered++;
            zone.OnExit += () => left++;
            WalkTo(12f);
            Assert.True(entered > 0);
            // With two of the player's colliders in, for example, it is 8 by 4 times 2.25, i.e. 18
            // by 9.
            Assert.Equal(new Vector2(8f, 4f) * Mathf.Pow(1.5f, entered), box.size);   // x 1.5 for each of the player's colliders in it
            Assert.Equal(Color.white, label.color);
            WalkTo(2f);
            // Each collider that came in has gone out.
            Assert.Equal(entered, left);
            Assert.Equal(new Vector2(8f, 4f), box.size);
            Assert.Equal(Color.clear, label.color);
        }

        // ---- the developers' enemy test panel ----

        [Fact]
        public void TheEnemyTestPanelGivesTheTypedValuesToTheEnemyItSpawns()
        {
            StartLevel("IcePlanet_Start", EngineHost.FrameTime);
            // A panel at (8, 1) that offers a Clesh and a gun drone to spawn.
            var panel = PlatformerEnemies.EnemiesTestPanel(new Vector3(8f, 1f, 0f), PlatformerEnemies.Clesh(), PlatformerEnemies.GunDrone());
            EngineHost.Frame();
            // Its fields start filled with the first enemy's health, damage and speed.
            Assert.Equal(("150", "5", "2.5"), (panel.HP.text, panel.DMG.text, panel.MS.text));   // the chosen enemy's
            panel.HP.text = "50";
            panel.DMG.text = "7";
            panel.MS.text = "2";
            // The spawn button makes the chosen enemy with the typed values.
            EngineHost.Click(EngineHost.FindPath("EnemiesTestCanvas/EnemiesTestPanel/SpawnButton"));
            // Single throws unless exactly one Clesh is in this level, so the spawned one is
            // found.
            var clesh = UnityEngine.Object.FindObjectsOfType<CleshController>().Single();
            Assert.Equal(new Vector3(8f, 1f, 0f), clesh.transform.position);
            // The typed health sets both its maximum and current health.
            Assert.Equal((50f, 50f, 7f, 2f), (clesh.statsSystem.MaxHealth, clesh.statsSystem.CurrentHealth, clesh.damage, clesh.movementSpeed));
            panel.selectEnemy.value = 1;
            // Choosing the second enemy fills the fields with the gun drone's values.
            Assert.Equal(("120", "4", "4"), (panel.HP.text, panel.DMG.text, panel.MS.text));
        }
    }
}
