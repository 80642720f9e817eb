// The planets' bosses and set-pieces, as their scenes hold them, added to the shared level by each scene's hook
// (PlatformerLevels.Level(PlatformerBosses.LavaPlanetBoss), ...). A boss is its logic on a body with its StatsSystem and
// Rigidbody2D, a "Body" child (Animator, the Spine skeleton updated by the boss, the renderer that tells it is seen),
// and the parts its inspector points to; the scene's triggers (PlayerInArea) call it as their UnityEvents would.
// The drones the bosses and turrets call are the levels' gun (or lightning) drones of PlatformerEnemies in a pool, the
// clesh the jungle boss's eggs hatch the levels' Clesh; the shared pieces a boss uses (the lava boss's crystals, the stone
// boss's conveyor, the jungle boss's pylon) are PlatformerPieces', found under Level.
using System.Collections.Generic;
using System.Linq;
using Platformer;
using Platformer.Attack;
using Platformer.Background;
using Platformer.Enemy;
using Platformer.LevelLogic;
using Platformer.UI;
using UnityEngine;
using UnityEngine.Events;
using static GamePlayer.PlatformerLevels;

namespace GamePlayer
{
    public static class PlatformerBosses
    {
        static readonly Quaternion ToLeft = Quaternion.Euler(0f, -90f, 0f), Down = Quaternion.Euler(90f, 0f, 0f);

        // ---- the lava boss ----

        /// <summary>
        /// The lava boss at x 20 in front of the way to the friend (a wall at x 24, the friend at x 25, well before the
        /// checkpoint at x 30): the fight starts where the player comes in (x -1 to 3); a platform on the left (its top at
        /// y 5) and a tube at x -8 change its attacks.
        /// </summary>
        public static void LavaPlanetBoss(SharedLevel level)
        {
            var drones = Drones("Drones", new ConstraintCoord2D(0f, 30f, 5f, 10f), false);
            var boss = Boss<LavaBossLogic>("LavaBoss", 20f, 3f, 3000f, 6f, out Animator body,
                ("IdlePlus", 1f), ("AttackFire", 3.7f), ("AttackLeft", 1f), ("AttackRight", 1.7f), ("TakeDamage", 0.4f));
            Trigger(boss.gameObject, 15f, 6f).offset = new Vector2(-4.5f, 0f);   // the body and the hands' reach
            boss.GetComponent<StatsSystem>().Set("isCanTakeMeleeDamage", false);   // a kick does not throw it
            GameObject wall = Wall(level, "BlockWay", 24f, 12f);
            Transform friend = Build.Object("Friend", null, 25f, 2f).transform;
            Area("FriendCage", friend, 0f, 0f, 2f, 4f, boss.FriendSaved);
            GameObject onTop = Build.Object("RollingStonesOnTop", boss.transform, 0f, 8f);

            boss.Set("animator", body).Set("attackPoint", Build.Object("AttackPoint", boss.transform, -6f, -2f).transform)
                .Set("droneManager", drones)
                .Set("emergingCrystalSpawn", level.Root.Find("CrystalSpawn").GetComponent<SpawnNearThePlayer>())
                .Set("rollingStonePrefab", RollingStone()).Set("rollingStoneMoveOnTop", onTop)
                .Set("avalancheOfStones", Particle("AvalancheOfStones", boss.transform, false))
                .Set("spawnPointStone", Build.Object("StoneSpawn", boss.transform, -5f, -1.5f).transform)
                .Set("fallOfStalactites", Particle("FallOfStalactites", null, false))
                .Set("avalancheStalactites", Particle("AvalancheStalactites", null, false))
                .Set("takeDamageParticle", Particle("LowHealthFire", boss.transform, true))
                .Set("fireParticle", Shots("Fire", boss.transform, -5f, -1.5f, 3f, ToLeft, 15f, false, 3f))
                .Set("friendPosition", friend).Set("blockWayObject", wall)
                .Set("fireSound", Source(boss.gameObject, "lava_boss_fire")).Set("attakOneHendSound", Source(boss.gameObject, "lava_boss_slam"))
                .Set("audioDie", Sound("lava_boss_die", 2f)).Set("rolingStoneSound", Sound("rolling_stone"))
                .Set("angrySound", new[] { Sound("lava_boss_roar_0", 1f), Sound("lava_boss_roar_1", 1f) })
                .Set("erthquaqeAudio", Sound("earthquake", 3f))
                .Set("moveArea", new ConstraintCoord(14f, 24f)).Set("movementSpeed", 2f);

            PlayerInArea start = Area("FightStart", null, 1f, 4f, 4f, 8f, boss.ActivateFight);
            start.OnEnter.AddListener(() => start.gameObject.SetActive(false));   // once: the way to the friend crosses it
            level.Ground("TopPlatform", 2f, 5f, 4f, 0.5f);
            Area("OnTopPlatform", null, 2f, 6f, 4f, 2f, () => boss.PlayerOnTopPlatform(true), () => boss.PlayerOnTopPlatform(false));
            Area("Tube", null, -8f, 2f, 3f, 4f, () => boss.IsPlayerInTube(true), () => boss.IsPlayerInTube(false));
        }

        /// <summary>The stone the boss's right hand sends rolling along the ground at the player; it hurts what it rolls over.</summary>
        static GameObject RollingStone()
        {
            GameObject stone = EngineHost.Prefab("RollingStone");
            stone.AddComponent<Rigidbody2D>().gravityScale = 0f;
            var round = stone.AddComponent<CircleCollider2D>();
            round.radius = 1f;
            round.isTrigger = true;
            Build.Sprite("Look", stone.transform, 0f, 0f, 2f, 2f);
            stone.AddComponent<RollingStoneAttack>();
            stone.AddComponent<DamageOnCollision>().damage = 20f;
            return stone;
        }

        // ---- the stone boss ----

        /// <summary>
        /// The stone boss on the left (x -14), its saw over the end of the conveyor (x -9 to 26) that the trash tube drops
        /// trash on; the fight starts at x -2; over it a platform that a double jump reaches (its top at y 4.5, x -4 to 0)
        /// with the console and, on its left end, the barrel that, knocked down, kills the boss.
        /// </summary>
        public static void StonePlanetBoss(SharedLevel level)
        {
            var drones = Drones("Drones", new ConstraintCoord2D(-10f, 15f, 5f, 10f), false);
            var boss = Boss<StoneBossLogic>("StoneBoss", -14f, 4f, 2500f, 8f, out Animator body, ("Attack1Def", 2.5f), ("Attack2Def", 1.5f),
                ("AttackTopPlatform", 2f), ("ThrovPlayerBack", 1f), ("RoarTrigg", 1f), ("TakeDamageHead", 0.5f));
            boss.GetComponent<Rigidbody2D>().isKinematic = true;
            boss.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(6f, 8f);
            var head = Build.Object("Head", boss.transform, 3f, 2f).AddComponent<CircleCollider2D>();
            head.radius = 1.5f;
            GameObject saw = Build.Object("Saw", boss.transform, 4.5f, -3f);
            saw.AddComponent<CircleCollider2D>().radius = 1f;
            saw.AddComponent<DamageOnCollision>().damage = 25f;
            var death = Build.Object("DeathCollider", boss.transform).AddComponent<PolygonCollider2D>();
            death.enabled = false;

            boss.Set("animator", body).Set("cameraMaximum", Build.Object("CameraMaximum", level.Root, 40f, 30f).transform).Set("attackDelay", 5f)
                .Set("deathCollider", death).Set("headCollider", head).Set("trashTube", TrashTube(4f, 12f))
                .Set("basicAttackSound", Sound("stone_boss_attack"))
                .Set("frontSaw", saw).Set("dronePool", drones)
                .Set("repulsionLayers", (LayerMask)((1 << EntityLayer) | (1 << EnemyLayer))).Set("repulsionForce", new Vector2(25f, 12f))
                .Set("repulsionParticle", Particle("Repulsion", boss.transform, false))
                .Set("repulsionSound", Source(boss.gameObject, "stone_boss_repulsion"))
                .Set("conveyorLogic", level.Root.Find("Conveyor").GetComponent<ConveyorLogic>())
                .Set("cutterParticle", Particle("Cutter", saw.transform, true))
                .Set("sawActiveSound", Source(saw, "saw", 2f));

            Area("FightStart", null, -2f, 4f, 1f, 8f, boss.ActivateFightState);
            level.Ground("TopPlatform", -2f, 4.5f, 4f, 0.5f);
            Area("Console", null, -1f, 5.5f, 2f, 2f, () => boss.OnPlayerBehindePulte(true), () => boss.OnPlayerBehindePulte(false));
            GameObject barrel = Build.Sprite("Barrel", null, -3.5f, 5.25f, 1f, 1.5f).gameObject;
            barrel.AddComponent<Rigidbody2D>().isKinematic = true;
            barrel.AddComponent<BoxCollider2D>().size = new Vector2(1f, 1.5f);
            var fall = barrel.AddComponent<LavaPlanetButton>().Set("buttonDownSound", Sound("barrel_fall")).Set("lookAtTarget", boss.transform);
            fall.OnPressed = new UnityEvent();
            fall.OnPressed.AddListener(boss.DestroySelfByBarel);
        }

        /// <summary>The tube over the conveyor that drops a piece of trash now and then.</summary>
        static PoolManager TrashTube(float x, float y)
        {
            var tube = Build.Object("TrashTube", null, x, y).AddComponent<PoolManager>();
            tube.spawnDelay = 3f;
            for (int i = 0; i < 2; i++)
            {
                GameObject trash = Build.Sprite("Trash" + i, tube.transform, 0f, 0f, 1f, 1f).gameObject;
                trash.tag = "Enemy";
                trash.AddComponent<Rigidbody2D>().gravityScale = 2f;
                trash.AddComponent<BoxCollider2D>().size = Vector2.one;
                trash.AddComponent<StatsSystem>().destroyOnDie = false;
                trash.AddComponent<ElementInPull>();
            }
            return tube;
        }

        // ---- the ice boss ----

        /// <summary>
        /// The brain (x 20) between its three computers (x 10, 28, 40), each a flask that fills, a crane and a weapon over
        /// the floor; the last weapon high in the middle; the room dark until the fight, which starts at x 5 and readies
        /// the flasks; the friend on a platform high over x 14 that drops when the brain dies.
        /// </summary>
        public static void IcePlanetBunkerBoss(SharedLevel level)
        {
            var drones = Drones("Drones", new ConstraintCoord2D(0f, 40f, 5f, 11f), false);
            var boss = Boss<BrainBigBoss>("Brain", 20f, 2f, 1500f, 4f, out Animator body, ("IsRun", 1f));
            Trigger(boss.gameObject, 3f, 4f);
            boss.GetComponent<StatsSystem>().Set("isCanTakeMeleeDamage", false);   // a kick does not throw it
            var computers = new List<BigBossComputer> { Computer(0, 10f), Computer(1, 28f), Computer(2, 40f) };
            SpriteRenderer fade = Build.Sprite("RoomFade", null, 20f, 10f, 60f, 30f);
            fade.color = new Color32(72, 40, 136, 255);
            Transform room = Build.Object("FriendRoom", null, 14f, 30f).transform;
            Transform platform = Build.Sprite("FallPlatform", room, 0f, 0f, 4f, 0.5f).transform;
            Area("Friend", platform, 0f, 1.5f, 1.5f, 2.5f, boss.FriendSaved);

            boss.Set("lastWeapon", BigWeapon("LastWeapon", null, 20f, 12f)).Set("facingRight", false).Set("moveSpeed", 3f)
                .Set("destroyParticle", Particle("Destroy", boss.transform, false)).Set("spineAnimator", body)
                .Set("friendRoomCameraPosition", room).Set("fadeBossRoom", fade).Set("fallPlatformm", platform)
                .Set("fallPlatfogmSparks", Particle("Sparks", platform, false)).Set("zTargetAngleFallPlatform", 30f)
                .Set("fireTime", 3f).Set("dronesPool", drones).Set("amountDronesInWawe", 4);
            boss.computers = computers;

            Area("FightStart", null, 5f, 4f, 1f, 8f, () =>
            {
                foreach (var computer in computers) computer.SetReadyColbe();
                boss.ActiveLogic();
            });
        }

        /// <summary>A computer: its flask (what the player shoots; its health is how full it is), crane and weapon.</summary>
        static BigBossComputer Computer(int id, float x)
        {
            GameObject go = Build.Object("Computer" + id, null, x, 0f);
            GameObject flask = Build.Sprite("Flask", go.transform, 0f, 4f, 1.5f, 3f).gameObject;
            flask.layer = EnemyLayer;
            var box = flask.AddComponent<BoxCollider2D>();
            box.size = new Vector2(1.5f, 3f);
            box.enabled = false;   // it can be shot once full
            var stats = flask.AddComponent<StatsSystem>().Set("maxHealth", 300f);
            stats.destroyOnDie = false;
            var computer = go.AddComponent<BigBossComputer>().Set("colbeTran", flask.transform)
                .Set("craneTran", Build.Object("Crane", go.transform, 0f, 9f).transform).Set("timeFillFullColbe", 4f).Set("targetYCrane", 7f)
                .Set("targetYColbe", 2f).Set("currentWeapon", BigWeapon("Weapon", go.transform, 0f, 13f))
                .Set("aimParticle", Particle("Aim", flask.transform, true));
            computer.attackPlatformId = id;
            computer.statsSystem = stats;
            return computer;
        }

        /// <summary>A weapon over the floor: it turns to its target angle to scan, then fires down.</summary>
        static BigBossWeaponController BigWeapon(string name, Transform parent, float x, float y)
        {
            var weapon = Build.Sprite(name, parent, x, y, 1.5f, 1.5f).gameObject.AddComponent<BigBossWeaponController>();
            weapon.weaponParticle = Shots("Shots", weapon.transform, 0f, 0f, 10f, Down, 20f);
            weapon.scanParticle = Particle("Scan", weapon.transform, true);
            weapon.targetRotation = -20f;
            return weapon;
        }

        // ---- the water boss ----

        /// <summary>
        /// The water boss on the left (x -12) in its fight area (x -14 to -4), its back to the bottom door (x -17) and the
        /// portal room behind it; the fight starts at x -3 and the top door (x -6, up at y 7) shuts. On the right the
        /// moving room (x 8, it goes 14 to the right), the two small platforms, the right platform (x 20 to 36) with the
        /// boss turret (x 34) and, high over it (x 26), the final room with the friend, that comes down when the boss dies.
        /// </summary>
        public static void WaterPlanetBoss(SharedLevel level)
        {
            var drones = Drones("LightningDrones", new ConstraintCoord2D(-9f, 4f, 5f, 10f), true);   // they come in clear of the boss
            var boss = Boss<BossSpruteLogic>("WaterBoss", -12f, 2.5f, 2000f, 5f, out Animator body, ("BasicAttack", 2.2f), ("SecondAttack", 2.2f));
            boss.GetComponent<Rigidbody2D>().gravityScale = 3f;
            boss.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(3f, 5f);
            Trigger(boss.gameObject, 6f, 5f).offset = new Vector2(3f, 0f);   // the reach of its melee
            var shield = Build.Object("Shield", boss.transform).AddComponent<CircleCollider2D>();
            shield.radius = 3f;
            shield.isTrigger = true;
            shield.enabled = false;

            var portal = Build.Object("Portal", null, -20f, 2f).AddComponent<EnemyPortalSpawn>().Set("enemies", new List<EnemyCore>())
                .Set("spawnParticlePrefab", ParticlePrefab("PortalSpawn"));
            Trigger(portal.gameObject, 2f, 4f);
            GameObject gap = Build.Object("GapOutOfGround", null, 16f, -2f);
            Trigger(gap, 4f, 2f).enabled = false;
            gap.AddComponent<OutOfGround>();
            WaterPlanetMoovableRoom finalRoom = Room("FinalRoom", 26f, 14f, new Vector2(0f, -13f), false);
            Area("Friend", finalRoom.transform, 0f, 1.5f, 2f, 3f, boss.FriendSaved);

            boss.Set("animator", body).Set("shieldCollider", shield).Set("movementSpeed", 4f)
                .Set("areaStartFight", new ConstraintCoord(-14f, -4f))
                .Set("areaLeftPlatform", new ConstraintCoord(-16f, 6f)).Set("areaRightPlatform", new ConstraintCoord(20f, 36f))
                .Set("botDoor", Door("BottomDoor", -17f, 0f, 6f, false)).Set("topDoor", Door("TopDoor", -6f, 7f, 4f, true))
                .Set("movableRoomSpawnEnemies", portal).Set("outofGroundCollider", gap.GetComponent<BoxCollider2D>())
                .Set("finalRoom", finalRoom).Set("lightningDrones", drones)
                .Set("movableSmallPlatform1", SmallPlatform("SmallPlatform1", 12f, 4f))
                .Set("movablePlatf1EndPoint", Build.Object("SmallPlatform1End", null, 14f, 2f).transform)
                .Set("movableSmallPlatform2", SmallPlatform("SmallPlatform2", 17f, 6f))
                .Set("movablePlatf2EndPoint", Build.Object("SmallPlatform2End", null, 18f, 3f).transform)
                .Set("spruteSound", Sound("sprute_roar", 1f)).Set("shieldSound", Sound("sprute_shield"))
                .Set("rangeAttackSound", Sound("sprute_range"));
            boss.movableRoom = Room("MovableRoom", 8f, 0.25f, new Vector2(14f, 0f), true, Door("RoomDoor", 10f, 0.25f, 4f, true));

            Area("FightStart", null, -3f, 4f, 1f, 8f, boss.ActivateBossLogic);
            var turret = Build.Object("BossTurret", null, 34f, 3f).AddComponent<TurretControllerWaterBoss>();
            turret.GetComponent<StatsSystem>().Set("maxHealth", 500f).destroyOnDie = false;
            Turret(turret, Drones("TurretDrones", new ConstraintCoord2D(20f, 40f, 6f, 12f), false), 200f)
                .Set("destroyParticle", Particle("Smoke", turret.transform, false))
                .Set("destroyExplosion", Particle("Explosion", turret.transform, false))
                .Set("explosionSound", Sound("turret_explosion")).Set("spruteBoss", boss);
            Area("TurretSeat", turret.transform, 0f, -1f, 2f, 2f, () => { turret.InitTurret(); turret.ActivateDrones(); });
        }

        /// <summary>A room that moves by nextOffset and back (a floor to stand on, the trigger that asks for the swipe).</summary>
        static WaterPlanetMoovableRoom Room(string name, float x, float y, Vector2 nextOffset, bool logicEnabled, params WaterPlanetMoovableDoor[] doors)
        {
            GameObject go = Build.Object(name, null, x, y);
            go.AddComponent<Rigidbody2D>().isKinematic = true;
            GameObject floor = Build.Sprite("Floor", go.transform, 0f, -0.25f, 6f, 0.5f).gameObject;
            floor.tag = "Movable";
            floor.layer = GroundLayer;
            floor.AddComponent<BoxCollider2D>().size = new Vector2(6f, 0.5f);
            Trigger(go, 5f, 3f).offset = new Vector2(0f, 1.5f);
            foreach (var door in doors) door.transform.SetParent(go.transform, true);
            return go.AddComponent<WaterPlanetMoovableRoom>().Set("nextPositionOffset", nextOffset).Set("isEnabledLogic", logicEnabled)
                .Set("doors", doors).Set("moveSound", Sound("room_move", 2f));
        }

        /// <summary>A door that slides up by its height to open.</summary>
        static WaterPlanetMoovableDoor Door(string name, float x, float bottom, float height, bool open)
        {
            GameObject door = Build.Sprite(name, null, x, bottom + height / 2f, 1f, height).gameObject;
            door.AddComponent<BoxCollider2D>().size = new Vector2(1f, height);
            return door.AddComponent<WaterPlanetMoovableDoor>().Set("openShiftY", height).Set("isOpenOnStart", open).Set("doorSound", Sound("door"));
        }

        /// <summary>A small platform that, once set going, moves back and forth over four units.</summary>
        static EndlessMovePhisic SmallPlatform(string name, float x, float y)
        {
            GameObject go = Build.Sprite(name, null, x, y, 2f, 0.5f).gameObject;
            go.tag = "Ground";
            go.layer = GroundLayer;
            go.AddComponent<Rigidbody2D>().isKinematic = true;
            go.AddComponent<BoxCollider2D>().size = new Vector2(2f, 0.5f);
            return go.AddComponent<EndlessMovePhisic>().Set("limits", new ConstraintCoord(x - 2f, x + 2f)).Set("speed", 1.5f);
        }

        /// <summary>A turret's head and its bullets (with their damage), turned by the attack joystick.</summary>
        static T Turret<T>(T turret, EnemyFlyDronesPoolManager drones, float reach) where T : TurretCore
        {
            Transform head = Build.Sprite("Head", turret.transform, 0f, 1f, 2f, 1f).transform;
            var bullets = Shots("Bullets", head, 1f, 0f, 0f, Quaternion.Euler(0f, 90f, 0f), reach);
            ParticleSystem.CollisionModule collision = bullets.collision;
            collision.collidesWith = 1 << EnemyLayer;
            turret.Set("turretHead", head).Set("bullets", bullets.GetComponent<BulletsParticleControll>()).Set("bulletsDamage", 15f);
            if (turret is TurretControllerWaterBoss) turret.Set("dronesManager", drones);
            else turret.Set("flyDronesPoolManager", drones);
            return turret;
        }

        // ---- the jungle boss ----

        /// <summary>
        /// The jungle boss, hidden until the fight (which starts at x 6) and then flying over x 12 to 28; it lays its eggs
        /// on the ground, which hatch the levels' Clesh (up to three out at once); the middle pylon (x 34) comes up a point
        /// as the fight starts; the friend's cocoon hangs over x 8.
        /// </summary>
        public static void JunglePlanetBossFight(SharedLevel level)
        {
            var boss = Boss<BossUterusController>("JungleBoss", 20f, 8f, 2500f, 5f, out Animator body, ("BasicAttackTrig", 0.6f));
            var hitBox = boss.gameObject.AddComponent<CircleCollider2D>();
            hitBox.radius = 1.5f;
            GameObject reach = Build.Object("MeleeReach", boss.transform);
            reach.layer = 2;   // Ignore Raycast: the player's kick finds its body, not the reach of its melee
            Trigger(reach, 9f, 4f);
            boss.GetComponent<AudioSource>().clip = Sound("uterus_idle", 2f);

            var spawner = PlatformerEnemies.Spawner(null, "CleshSpawner", PlatformerEnemies.Clesh(), 20f, 8f, 3, 3f, false);
            var eggs = Build.Object("CleshEggs", null, 20f, 1f).AddComponent<PoolManager>().Set("specificParamm", spawner.transform);   // a new egg's spawner
            eggs.isSpawned = false;
            for (int i = 0; i < 3; i++) Egg(eggs.transform, spawner);
            Transform hanger = Build.Object("CocoonHanger", null, 8f, 14f).transform;
            var move = level.Root.Find("Pylon").GetComponent<MoveToPointThis>();

            boss.Set("animator", body).Set("bodyTransform", body.transform).Set("minimalCmeraForFight", Build.Object("CameraMinimum", null, 0f, -10f).transform)
                .Set("diePosition", Build.Object("DiePosition", null, 12f, 8f).transform)
                .Set("cleshEggStartPosition", Build.Object("EggStart", boss.transform, 0f, -1f).transform).Set("cleshSpawn", spawner)
                .Set("cleshEggsPool", eggs).Set("ignorePlayerColliders", new[] { hitBox }).Set("secondPilone", move)
                .Set("limitsInAir", new ConstraintCoord2D(12f, 28f, 5f, 10f)).Set("movementSpeedInAir", 3f).Set("heightGround", 2f)
                .Set("directionMovement", new Vector2(-1f, 1f)).Set("movementSpeedOnGround", 2.5f)
                .Set("cocoonTran", Build.Sprite("Cocoon", hanger, 0f, 0f, 1.5f, 2.5f).transform)
                .Set("cocoonStringTran", Build.Sprite("String", hanger, 0f, 3f, 0.1f, 6f).transform).Set("dropCocoonSound", Sound("cocoon_drop"))
                .Set("fallingLeaves", Particle("Leaves", hanger, false)).Set("attackSound", Sound("uterus_attack")).Set("voiceUpAirSound", Sound("uterus_up"))
                .Set("voiceOnDieSound", Sound("uterus_die")).Set("voidIdleSound", Sound("uterus_voice")).Set("spawnEggSound", Sound("egg_drop"));

            Area("FightStart", null, 6f, 4f, 1f, 8f, boss.ActivateFIght);
        }

        /// <summary>An egg in the boss's pool, waiting: when laid it hatches a clesh after 10 s, or at once when shot.</summary>
        static void Egg(Transform pool, EnemySpawner spawner)
        {
            GameObject egg = Build.Sprite("CleshEgg", pool, 0f, 0f, 1f, 1.2f).gameObject;
            egg.layer = EnemyLayer;
            egg.tag = "Enemy";
            egg.AddComponent<Rigidbody2D>().gravityScale = 2f;
            egg.AddComponent<BoxCollider2D>().size = new Vector2(1f, 1.2f);
            var clesh = egg.AddComponent<CleshEgg>().Set("enemySpawner", spawner);
            clesh.animator = egg.AddComponent<Animator>();
            clesh.entityCollider = egg.GetComponent<BoxCollider2D>();
            clesh.spawnEnemySound = Sound("egg_hatch");
            clesh.isWaitSpawn = false;
            egg.SetActive(false);
        }

        // ---- the ice planet's turret ----

        /// <summary>
        /// The way into the turret at the level's end: its door (x 80) behind a shut way in (x 82), opened by shooting
        /// the two flasks high on the wall (x 72 and 76), the cable between them and the door.
        /// </summary>
        public static void IcePlanetStart(SharedLevel level)
        {
            GameObject door = Build.Object("TurretEntrance", null, 80f, 2f);
            Trigger(door, 2f, 4f);
            door.AddComponent<Animator>();
            var entrance = door.AddComponent<EntranceToTurret>();
            entrance.cableSprite = Build.Sprite("Cable", null, 77f, 5f, 6f, 0.2f);
            entrance.blocWayInTurret = Wall(level, "WayIn", 82f, 6f).GetComponent<BoxCollider2D>();
            entrance.helpCableColor = Color.red;
            entrance.errorSound = Sound("error");
            entrance.doorSound = Sound("turret_door");
            entrance.cameraTargetEntrance = Build.Object("CameraInTurret", null, 86f, 3f).transform;
            entrance.cameraPositionOnTurret = Build.Object("CameraOnDoor", null, 81f, 4f).transform;
            entrance.cameraPositionOnColbes = Build.Object("CameraOnFlasks", null, 74f, 5f).transform;
            entrance.colbe1 = Colbe("Flask1", 72f, entrance);
            entrance.colbe2 = Colbe("Flask2", 76f, entrance);
        }

        static ColbeActivteTurret Colbe(string name, float x, EntranceToTurret entrance)
        {
            SpriteRenderer look = Build.Sprite(name, null, x, 6f, 1f, 2f);
            look.gameObject.layer = EnemyLayer;
            Trigger(look.gameObject, 1f, 2f);
            look.gameObject.AddComponent<StatsSystem>().destroyOnDie = false;
            return look.gameObject.AddComponent<ColbeActivteTurret>().Set("aimTarget", Particle("Aim", look.transform, true))
                .Set("destroySmoke", Particle("Smoke", look.transform, false)).Set("destroySprite", PlatformerPieces.Art("Broken"))
                .Set("colbeRenderer", look).Set("turretControl", entrance);
        }

        /// <summary>The turret the player sits in at the start, the drones coming at it from the right.</summary>
        public static void IcePlanetTurret(SharedLevel level)
        {
            var drones = Drones("Drones", new ConstraintCoord2D(6f, 26f, 4f, 12f), false);
            var turret = Build.Object("Turret", null, 0f, 3f).AddComponent<TurretControllIce>();
            turret.GetComponent<StatsSystem>().destroyOnDie = false;
            GameObject rocket = EngineHost.Prefab("FinalRocket");
            rocket.AddComponent<Rigidbody2D>().gravityScale = 0f;
            Build.Sprite("Look", rocket.transform, 0f, 0f, 0.5f, 2f);
            Turret(turret, drones, 25f).Set("FinalRocket", rocket).Set("finalRocketSpawn", Build.Object("RocketSpawn", turret.transform, 0f, 2f).transform)
                .Set("colliderEnableinTurret", turret.gameObject.AddComponent<EdgeCollider2D>());
        }

        // ---- the water planet's set-pieces ----

        /// <summary>
        /// The robot with the laser gun (x 6) at the start; past the second checkpoint the ship: its console (x 64) that
        /// opens the ship's door (x 72) and sends the hold (x 78, its crane on it) up, then lets the elevator (x 88) be used.
        /// </summary>
        public static void WaterPlanetStart(SharedLevel level)
        {
            var console = Build.Object("ShipConsole", null, 64f, 2f).AddComponent<ShipPulte>();
            Trigger(console.gameObject, 2f, 4f);
            console.finalDoor = Door("ShipDoor", 72f, 0f, 5f, false);
            console.movableRoom = Room("ShipHold", 78f, 0.25f, new Vector2(0f, 6f), false, Door("HoldDoor", 80.5f, 0.25f, 3f, true));
            console.cameraTargetRoom = console.movableRoom.transform;
            console.elevatorInShip = Room("Elevator", 88f, 0.25f, new Vector2(0f, 8f), false);
            Build.Object("Crane", console.movableRoom.transform, -2f, 2f).AddComponent<MiniCraneControlle>()
                .Set("eventParticle", Particle("Sparks", console.movableRoom.transform, false)).Set("direction", SwipeController.SwipeDirection.Up);

            GameObject robot = Build.Sprite("Robot", null, 6f, 1.5f, 2f, 3f).gameObject;
            Trigger(robot, 2f, 3f);
            var quest = robot.AddComponent<RobotQuestWeapon>();
            quest.robotAnimation = robot.AddComponent<Animation>();
            quest.robotAnimation.clips = new[] { Build.Clip(quest.activeAnimationName, 2f) };
            quest.weaponRendere = Build.Sprite("LaserGun", robot.transform, 0.8f, 0f, 1f, 0.4f);
            quest.robotAudioSources = Source(robot, "robot_idle");
            quest.welcomeAudio = Sound("robot_welcome");
        }

        /// <summary>
        /// Past the first checkpoint, the generator (x 34) that sends the elevator platform (x 64) 23.48 to the left and
        /// wakes the spawners; the drone turret (x 44) that, its drones all down, opens the final door (x 50).
        /// </summary>
        public static void WaterPlanetPart2(SharedLevel level)
        {
            GameObject go = Build.Object("Generator", null, 34f, 2f);
            GameObject spawners = Build.Object("Spawners", null, 38f, 6f);
            spawners.SetActive(false);
            var generator = go.AddComponent<WaterPlanetGenerator>().Set("animator", go.AddComponent<Animator>())
                .Set("activeParticle", Particle("Active", go.transform, false)).Set("cameraPosition", Build.Object("CameraOnElevator", null, 52f, 3f).transform)
                .Set("elevatorPlatform", Room("ElevatorPlatform", 64f, 0.25f, new Vector2(0f, 8f), false, Door("PlatformDoor", 66.5f, 0.25f, 3f, false)))
                .Set("cable1Particle", Particle("Cable1", go.transform, false)).Set("cable2Particle", Particle("Cable2", go.transform, false))
                .Set("colbe1Transform", Build.Sprite("Flask1", go.transform, -1f, 2f).transform)
                .Set("colbe2Transform", Build.Sprite("Flask2", go.transform, 1f, 2f).transform)
                .Set("spawners", new[] { spawners });
            Area("GeneratorSwitch", go.transform, 0f, 0f, 2f, 4f, generator.PlayerActivateGenerator);

            var drones = Drones("TurretDrones", new ConstraintCoord2D(48f, 64f, 5f, 12f), false);
            var turret = Turret(Build.Object("DroneTurret", null, 44f, 3f).AddComponent<TurretControllWater>(), drones, 20f)
                .Set("finalDoor", Door("FinalDoor", 50f, 0f, 6f, false));
            Area("TurretSeat", turret.transform, 0f, -1f, 2f, 2f, turret.InitTurret);
        }

        // ---- the lava planet's props ----

        /// <summary>Two valves (x 40 and 46) puffing burning smoke; the button at the edge of a ledge (x 51 to 55, its top
        /// at y 5) that, knocked down, opens the gate at x 58.</summary>
        public static void LavaPlanetStart(SharedLevel level)
        {
            foreach (float x in new[] { 40f, 46f })
            {
                ParticleSystem smoke = Shots("Valve", null, x, 0f, -1f, Quaternion.Euler(-90f, 0f, 0f), 4f, false, 2f);
                smoke.gameObject.AddComponent<LavaPlanetValveSmoke>().Set("enabledDelay", 1f).Set("delayTime", 2f).Set("damagePerTick", 5f)
                    .Set("flameSound", Source(smoke.gameObject, "valve_flame", 2f));
            }
            GameObject gate = Wall(level, "Gate", 58f, 8f);
            level.Ground("Ledge", 53f, 5f, 4f, 0.5f);
            GameObject button = Build.Sprite("Button", null, 50.2f, 5.5f, 1f, 1f).gameObject;
            button.AddComponent<Rigidbody2D>().isKinematic = true;
            button.AddComponent<BoxCollider2D>().size = Vector2.one;
            var press = button.AddComponent<LavaPlanetButton>().Set("buttonDownSound", Sound("button_down")).Set("lookAtTarget", gate.transform)
                .Set("rotationElement", Build.Object("Lever", button.transform).transform);
            press.OnPressed = new UnityEvent();
            press.OnPressed.AddListener(() => gate.SetActive(false));
        }

        /// <summary>Two factory carts going round a loop (x 20 to 30, y 1 to 8) and a crater (x 40) whose geyser blows by turns.</summary>
        public static void LavaPlanetPart2(SharedLevel level)
        {
            var carts = Build.Object("FactoryCarts").AddComponent<ActivatorPhisicEnteties>();
            foreach (var (name, x, y, direction) in new[] { ("Cart1", 20f, 1f, Vector2.right), ("Cart2", 30f, 8f, Vector2.left) })
            {
                GameObject cart = Build.Sprite(name, carts.transform, x, y, 3f, 0.5f).gameObject;
                cart.tag = "Ground";
                cart.layer = GroundLayer;
                cart.AddComponent<Rigidbody2D>().isKinematic = true;
                cart.AddComponent<BoxCollider2D>().size = new Vector2(3f, 0.5f);
                cart.AddComponent<LavaPlanetFactoryCart>().Set("movementSpeed", 3f).Set("movementDirection", direction)
                    .Set("limits", new ConstraintCoord2D(20f, 30f, 1f, 8f)).Set("gearsLeft", new Transform[0]).Set("gearsRight", new Transform[0])
                    .Set("engineTran", Build.Object("Engine", cart.transform).transform);
                cart.GetComponent<AudioSource>().clip = Sound("cart", 2f);
            }

            GameObject crater = Build.Object("Crater", null, 40f, 1f);
            crater.AddComponent<AreaEffector2D>();
            crater.AddComponent<CratorController>().Set("geyser", Particle("Geyser", crater.transform, true)).Set("geyserOnSpeed", 10f)
                .Set("interpolationSpeed", 10f).Set("delaySleep", 4f);
            crater.GetComponent<AudioSource>().clip = Sound("geyser", 2f);
        }

        // ---- shared parts ----

        /// <summary>
        /// A boss: its logic, StatsSystem and Rigidbody2D on the enemies' layer, and its "Body" (the Animator with its
        /// states, back to "Idle" at the end of each, the skeleton the boss updates, a renderer of size x size that tells
        /// whether the boss is seen).
        /// </summary>
        static T Boss<T>(string name, float x, float y, float health, float size, out Animator body, params (string name, float length)[] states)
            where T : Component
        {
            GameObject go = Build.Object(name, null, x, y);
            go.layer = EnemyLayer;
            var rigidbody = go.AddComponent<Rigidbody2D>();
            rigidbody.gravityScale = 0f;
            rigidbody.freezeRotation = true;
            var stats = go.AddComponent<StatsSystem>().Set("maxHealth", health);
            stats.destroyOnDie = false;
            body = Build.Object("Body", go.transform).AddComponent<Animator>();
            var idle = Build.Clip("Idle", 1f);
            idle.isLooping = true;
            body.runtimeAnimatorController = new RuntimeAnimatorController(new[] { idle }.Concat(states.Select(s => Build.Clip(s.name, s.length))).ToArray());
            body.transform.localScale = new Vector3(size, size, 1f);
            body.gameObject.AddComponent<SkeletonAnimatorUpdatable>();
            body.gameObject.AddComponent<RendererGroundHandler>();
            return go.AddComponent<T>();
        }

        /// <summary>A scene trigger the player walks into: its OnEnter / OnExit call the listeners wired in the scene.</summary>
        static PlayerInArea Area(string name, Transform parent, float x, float y, float width, float height, UnityAction onEnter, UnityAction onExit = null)
        {
            GameObject go = Build.Object(name, parent, x, y);
            Trigger(go, width, height);
            var area = go.AddComponent<PlayerInArea>();
            area.OnEnter = new UnityEvent();
            area.OnExit = new UnityEvent();
            if (onEnter != null) area.OnEnter.AddListener(onEnter);
            if (onExit != null) area.OnExit.AddListener(onExit);
            return area;
        }

        /// <summary>A solid wall standing on the ground.</summary>
        static GameObject Wall(SharedLevel level, string name, float x, float height)
        {
            GameObject wall = Build.Sprite(name, level.Root, x, height / 2f, 1f, height).gameObject;
            wall.AddComponent<BoxCollider2D>().size = new Vector2(1f, height);
            return wall;
        }

        static AudioSource Source(GameObject go, string clip, float seconds = 1f)
        {
            var source = go.AddComponent<AudioSource>();
            source.clip = Sound(clip, seconds);
            source.playOnAwake = false;
            return source;
        }

        /// <summary>A stream of shots (or fire) that hurts what it meets on the player's layer by damage (with a damage
        /// under 0 it only tells the one it meets, for a script beside it that hurts by itself): its particles fly along
        /// the object's forward axis (turned by direction) at 15 units a second, as far as reach.</summary>
        static ParticleSystem Shots(string name, Transform parent, float x, float y, float damage, Quaternion direction, float reach,
            bool loop = true, float duration = 1f)
        {
            ParticleSystem shots = Particle(name, parent, loop, duration);
            shots.transform.localPosition = new Vector3(x, y, 0f);
            shots.transform.localRotation = direction;
            shots.startSpeed = 15f;
            shots.startLifetime = reach / 15f;
            shots.emissionRate = 10f;
            ParticleSystem.CollisionModule collision = shots.collision;
            collision.enabled = true;
            collision.sendCollisionMessages = true;
            collision.collidesWith = 1 << EntityLayer;
            if (damage >= 0f) shots.gameObject.AddComponent<BulletsParticleControll>().Set("damage", damage).Set("shootSounds", new AudioClip[0]);
            return shots;
        }

        /// <summary>
        /// A pool of flying drones over the bounds (x0, x1, y0, y1): they come in at its two spawn points on the bounds' top
        /// corners and fly about; lightning drones (the water boss's) fly at the player and strike. It is made before
        /// whoever calls it, so that it updates a drone called in an Update from the next frame, once the drone has started.
        /// </summary>
        static EnemyFlyDronesPoolManager Drones(string name, ConstraintCoord2D bounds, bool lightning, Transform parent = null)
        {
            var pool = Build.Object(name, parent).AddComponent<EnemyFlyDronesPoolManager>();
            var points = new List<EnemyFlyDronesPoolManager.SpawnDirection>();
            foreach (float x in new[] { bounds.xAxis.min, bounds.xAxis.max })
                points.Add(new EnemyFlyDronesPoolManager.SpawnDirection
                {
                    spawnPoint = Build.Object("SpawnPoint", pool.transform, x, bounds.yAxis.max).transform, tunelDirection = Vector2.down,
                });
            var deaths = Build.Object(name + "Deaths").AddComponent<ParticlePoolManager>();
            deaths.particlePrefab = ParticlePrefab("DroneDeath");
            deaths.particlePrefab.AddComponent<ParticleInPool>();
            pool.prefabFly = lightning ? PlatformerEnemies.LightningDrone() : PlatformerEnemies.GunDrone(true);
            return pool.Set("setCustomParameters", !lightning).Set("boundsSquare", bounds).Set("spawnPointsElem", points.ToArray())
                .Set("deathAudioClip", Sound("drone_death")).Set("deathParticles", deaths);
        }
    }
}
