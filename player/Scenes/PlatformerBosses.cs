// The planets' bosses and set-pieces, as their scenes hold them, added to the shared level by each scene's hook
// (PlatformerLevels.Level(PlatformerBosses.LavaPlanetBoss), ...). A boss is its logic on a body with its StatsSystem and
// Rigidbody2D, a "Body" child (Animator, the Spine skeleton updated by the boss, the renderer that tells it is seen),
// and the parts its inspector points to; the scene's triggers (PlayerInArea) call it as their UnityEvents would.
// The flying drones the bosses and turrets call are a plain shooting (or lightning) drone in a pool, made here.
using System.Collections.Generic;
using System.Linq;
using FenveFen;
using Platformer;
using Platformer.Attack;
using Platformer.Background;
using Platformer.Enemy;
using Platformer.LevelLogic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using static GamePlayer.PlatformerLevels;

namespace GamePlayer
{
    public static class PlatformerBosses
    {
        // ---- the lava boss ----

        /// <summary>
        /// The lava boss at x 20 in front of the way to the friend (a wall at x 25, the friend at x 28): the fight starts
        /// at x 4; a platform on the left (its top at y 5) and a tube at x -8 change its attacks.
        /// </summary>
        public static void LavaPlanetBoss(SharedLevel level)
        {
            var drones = Drones("Drones", new ConstraintCoord2D(0f, 30f, 5f, 10f), false);
            var boss = Boss<LavaBossLogic>("LavaBoss", 20f, 3f, 3000f, 6f, out Animator body,
                ("IdlePlus", 1f), ("AttackFire", 3.7f), ("AttackLeft", 1f), ("AttackRight", 1.7f), ("TakeDamage", 0.4f));
            Trigger(boss.gameObject, 15f, 6f).offset = new Vector2(-4.5f, 0f);   // the body and the hands' reach
            GameObject wall = Wall(level, "BlockWay", 25f, 12f);
            Transform friend = Build.Object("Friend", null, 28f, 2f).transform;
            Area("FriendCage", friend, 0f, 0f, 2f, 4f, boss.FriendSaved);
            GameObject onTop = Build.Object("RollingStonesOnTop", boss.transform, 0f, 8f);

            boss.Set("animator", body).Set("attackPoint", Build.Object("AttackPoint", boss.transform, -6f, -2f).transform)
                .Set("droneManager", drones)
                .Set("emergingCrystalSpawn", Crystals()).Set("rollingStonePrefab", RollingStone()).Set("rollingStoneMoveOnTop", onTop)
                .Set("avalancheOfStones", Particle("AvalancheOfStones", boss.transform, false))
                .Set("spawnPointStone", Build.Object("StoneSpawn", boss.transform, -5f, -1.5f).transform)
                .Set("fallOfStalactites", Particle("FallOfStalactites", null, false)).Set("avalancheStalactites", Particle("AvalancheStalactites", null, false))
                .Set("takeDamageParticle", Particle("LowHealthFire", boss.transform, true))
                .Set("fireParticle", Fire(boss.transform, -5f, -1.5f, 3f)).Set("friendPosition", friend).Set("blockWayObject", wall)
                .Set("fireSound", Source(boss.gameObject, "lava_boss_fire")).Set("attakOneHendSound", Source(boss.gameObject, "lava_boss_slam"))
                .Set("audioDie", Sound("lava_boss_die", 2f)).Set("rolingStoneSound", Sound("rolling_stone"))
                .Set("angrySound", new[] { Sound("lava_boss_roar_0", 1f), Sound("lava_boss_roar_1", 1f) }).Set("erthquaqeAudio", Sound("earthquake", 3f))
                .Set("moveArea", new ConstraintCoord(14f, 24f)).Set("movementSpeed", 2f);

            Area("FightStart", null, 4f, 4f, 2f, 8f, boss.ActivateFight);
            level.Ground("TopPlatform", 2f, 5f, 4f, 0.5f);
            Area("OnTopPlatform", null, 2f, 6f, 4f, 2f, () => boss.PlayerOnTopPlatform(true), () => boss.PlayerOnTopPlatform(false));
            Area("Tube", null, -8f, 2f, 3f, 4f, () => boss.IsPlayerInTube(true), () => boss.IsPlayerInTube(false));
        }

        /// <summary>Crystals that come up out of the ground near the player (three in the pool, more made as needed).</summary>
        static SpawnNearThePlayer Crystals()
        {
            var spawner = Build.Object("EmergingCrystals").AddComponent<SpawnNearThePlayer>();
            GameObject prefab = EngineHost.Prefab("EmergingCrystal");
            Crystal(prefab);
            spawner.Set("emergingCrystalPrefab", prefab);
            for (int i = 0; i < 3; i++)
            {
                GameObject crystal = Build.Object("EmergingCrystal" + i, spawner.transform);
                Crystal(crystal);
                crystal.SetActive(false);
            }
            return spawner;
        }

        static void Crystal(GameObject crystal)
        {
            GameObject scale = Build.Object("Scale", crystal.transform);
            scale.layer = EnemyLayer;
            scale.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 3f);
            scale.GetComponent<BoxCollider2D>().offset = new Vector2(0f, 1.5f);
            var stats = scale.AddComponent<StatsSystem>().Set("maxHealth", 60f);
            stats.destroyOnDie = false;
            crystal.AddComponent<EmergingCrystal>().Set("scaleTransform", scale.transform)
                .Set("piloneSpriteTran", Build.Sprite("Pilone", scale.transform, 0f, 1.5f, 1.5f, 3f).transform)
                .Set("lavaSpot", Build.Sprite("LavaSpot", crystal.transform, 0f, 0f, 2f, 0.3f)).Set("destroySound", Sound("crystal_break"))
                .Set("distanceY", 3f);
        }

        /// <summary>The stone the boss's right hand sends rolling at the player; it hurts on contact.</summary>
        static GameObject RollingStone()
        {
            GameObject stone = EngineHost.Prefab("RollingStone");
            var body = stone.AddComponent<Rigidbody2D>();
            body.gravityScale = 3f;
            stone.AddComponent<CircleCollider2D>().radius = 1f;
            Build.Sprite("Look", stone.transform, 0f, 0f, 2f, 2f);
            stone.AddComponent<RollingStoneAttack>();
            stone.AddComponent<DamageOnCollision>().damage = 20f;
            return stone;
        }

        // ---- the stone boss ----

        /// <summary>
        /// The stone boss on the left (x -14), its saw over the end of a conveyor (x -9 to 9) that the trash tube drops
        /// trash on; the fight starts at x -2; over it a platform with the console (its top at y 7, x -4 to 0) and the
        /// barrel on its edge that, knocked down, kills the boss.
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

            GameObject belt = level.Ground("Conveyor", 0f, 0.5f, 18f, 0.5f).gameObject;
            belt.AddComponent<SurfaceEffector2D>().speed = 2f;
            belt.AddComponent<BackgroundPlatformer>().BGLayers = new BackgroundPlatformer.BackgroundPlatformerParams[0];
            var conveyor = belt.AddComponent<ConveyorLogic>();

            boss.Set("animator", body).Set("cameraMaximum", Build.Object("CameraMaximum", level.Root, 40f, 30f).transform).Set("attackDelay", 5f)
                .Set("deathCollider", death).Set("headCollider", head).Set("trashTube", TrashTube(4f, 12f)).Set("basicAttackSound", Sound("stone_boss_attack"))
                .Set("frontSaw", saw).Set("dronePool", drones)
                .Set("repulsionLayers", (LayerMask)((1 << EntityLayer) | (1 << EnemyLayer))).Set("repulsionForce", new Vector2(25f, 12f))
                .Set("repulsionParticle", Particle("Repulsion", boss.transform, false)).Set("repulsionSound", Source(boss.gameObject, "stone_boss_repulsion"))
                .Set("conveyorLogic", conveyor).Set("cutterParticle", Particle("Cutter", saw.transform, true))
                .Set("sawActiveSound", Source(saw, "saw", 2f));

            Area("FightStart", null, -2f, 4f, 1f, 8f, boss.ActivateFightState);
            level.Ground("TopPlatform", -2f, 7f, 4f, 0.5f);
            Area("Console", null, -1f, 8f, 2f, 2f, () => boss.OnPlayerBehindePulte(true), () => boss.OnPlayerBehindePulte(false));
            GameObject barrel = Build.Sprite("Barrel", null, -4.5f, 7.75f, 1f, 1.5f).gameObject;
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

        /// <summary>A stream of fire (or shots) that hurts what it meets on the player's layer: its particles fly along the
        /// object's forward axis, turned to -x.</summary>
        static ParticleSystem Fire(Transform parent, float x, float y, float damage, string name = "Fire")
        {
            ParticleSystem fire = Particle(name, parent, false, 3f);
            fire.transform.localPosition = new Vector3(x, y, 0f);
            fire.transform.rotation = Quaternion.Euler(0f, -90f, 0f);
            fire.startSpeed = 15f;
            fire.startLifetime = 1f;
            fire.emissionRate = 10f;
            ParticleSystem.CollisionModule collision = fire.collision;
            collision.enabled = true;
            collision.sendCollisionMessages = true;
            collision.collidesWith = 1 << EntityLayer;
            fire.gameObject.AddComponent<BulletsParticleControll>().Set("damage", damage).Set("shootSounds", new AudioClip[0]);
            return fire;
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
            pool.prefabFly = Drone(lightning);
            return pool.Set("setCustomParameters", !lightning).Set("boundsSquare", bounds).Set("spawnPointsElem", points.ToArray())
                .Set("deathAudioClip", Sound("drone_death")).Set("deathParticles", deaths);
        }

        static GameObject Drone(bool lightning)
        {
            GameObject drone = EngineHost.Prefab(lightning ? "LightningDrone" : "Drone");
            drone.layer = EnemyLayer;
            drone.tag = "Enemy";
            drone.AddComponent<Rigidbody2D>().gravityScale = 0f;
            drone.AddComponent<CircleCollider2D>().radius = 0.6f;
            drone.AddComponent<StatsSystem>().Set("maxHealth", 30f).destroyOnDie = false;
            Source(drone, "drone_alarm");
            GameObject zone = Build.Object("AngerZone", drone.transform);
            var look = Build.Sprite("Body", drone.transform, 0f, 0f, 1.2f, 1f);
            look.gameObject.AddComponent<RendererFlyHandler>();
            GameObject stunned = Build.Object("Stunned", drone.transform);
            stunned.SetActive(false);
            Transform weapon = Build.Object("Weapon", drone.transform).transform;
            EnemyFlyCore core;
            if (lightning)
            {
                core = drone.AddComponent<EnemyFlyLightningCasing>().Set("LightingEnd", Build.Object("LightningEnd", drone.transform).transform)
                    .Set("lightningBolt", Build.Object("Bolt", drone.transform).AddComponent<LightningBoltScript>())
                    .Set("attackSound", Source(drone, "lightning_strike")).Set("lightningHead", Build.Object("Head", drone.transform).AddComponent<LightningBoltScript>())
                    .Set("ParticleAttack1", Particle("Attack1", drone.transform, false)).Set("ParticleAttack2", Particle("Attack2", drone.transform, false))
                    .Set("leftHeadParticle", Particle("LeftHead", drone.transform, false)).Set("rightHeadParticle", Particle("RightHead", drone.transform, false));
                core.fireRate = 1.5f;
                core.damage = 8f;
            }
            else
            {
                GameObject bullets = EngineHost.Prefab("DroneBullets");
                bullets.AddComponent<ParticleSystem>().playOnAwake = false;
                bullets.AddComponent<BulletsParticleControll>().Set("shootSounds", new[] { Sound("drone_shot", 0.3f) });
                drone.AddComponent<ShotsController>().Set("prefabBullets", bullets).Set("bulletsSpawn", weapon);
                core = drone.AddComponent<EnemyFlyDroneCasing>().Set("droneParts", new GameObject[0]);
                core.fireRate = 1f;
                core.damage = 5f;
            }
            core.movementSpeed = 3f;
            return core.Set("inPool", true).Set("animator", look.gameObject.AddComponent<Animator>()).Set("stunnedEffect", stunned)
                .Set("colliderAngerZone", Trigger(zone, 8f, 8f)).Set("weaponTran", weapon).gameObject;
        }
    }
}
