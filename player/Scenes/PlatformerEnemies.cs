// The platformer levels' enemies, as their scene files hold them. Each kind is a prefab: its body (a Rigidbody2D, the
// collider at its feet, the ground check, the anger zone on the Ignore Raycast layer so that no shot or kick hits it),
// its look (a Spine skeleton posed by an Animator, told when it is in sight), its stats, guns and sounds. A level puts
// them under an UpdateManager that drives them, behind a portal, in a spawner, an egg or a drone pool.
using System.Collections.Generic;
using Platformer;
using Platformer.Animations;
using Platformer.Attack;
using Platformer.Enemy;
using Platformer.LevelLogic;
using Spine.Unity.Modules;
using UnityEngine;
using UnityEngine.UI;
using static GamePlayer.PlatformerLevels;

namespace GamePlayer
{
    public static class PlatformerEnemies
    {
        /// <summary>The running level's enemies (the shared level calls this for every platformer scene): from x 15 on, clear
        /// of the scene's pieces and set-pieces (past them where those fill the way).</summary>
        public static void Place(SharedLevel level)
        {
            Transform driven = Build.Object("Enemies", level.Root).AddComponent<UpdateManager>().transform;
            switch (SaveManager.GetCurrSceneName())
            {
                case "JunglePlanet_Forest":
                    Walker(driven, Clesh(), 16f, 5f);
                    Walker(driven, Clesh(), 50f, 6f);
                    break;
                case "JunglePlanet_Cave":
                    Spawner(level.Root, "CleshNest", Clesh(), 45f, 6f, 2, 3f, true);
                    Walker(driven, Clesh(), 70f, 6f);
                    break;
                case "JunglePlanet_Tree":
                    Cocoon(level.Root, 14f);
                    Egg(level.Root, 24f, Spawner(level.Root, "EggClesh", Clesh(), 24f, 0f, 2, 1f, false));
                    Flyer(driven, GunDrone(), 45f, 5f);
                    Walker(driven, Clesh(), 60f, 6f);
                    break;
                case "IcePlanet_BunkerPart1":
                    Walker(driven, Soldier(), 18f, 4f);
                    Walker(driven, Soldier(), 45f, 6f);
                    Walker(driven, Titan(), 75f, 8f);
                    break;
                case "IcePlanet_Part2":
                    Walker(driven, Titan(), 20f, 5f);
                    Flyer(driven, GunDrone(), 40f, 5f);
                    Walker(driven, Soldier(), 65f, 6f);
                    break;
                case "LavaPlanet_Start":
                    Walker(driven, RamWheel(true), 20f, 6f);
                    Walker(driven, Soldier(), 50f, 6f);
                    break;
                case "LavaPlanet_Part2":
                    Flyer(driven, GunDrone(), 15f, 5f);
                    Walker(driven, Titan(), 40f, 6f);
                    Walker(driven, RamWheel(true), 70f, 8f);
                    break;
                case "WaterPlanet_Start":
                    Walker(driven, Defender(), 18f, 5f);
                    DronePool(level.Root, LightningDrone(), 50f, 8f, 2, new Vector2(0f, -1f));
                    break;
                case "WaterPlanet_Part2":
                    Portal(driven, 24f, true, (RamWheel(false), true), (Clesh(), false));
                    Walker(driven, Defender(), 75f, 6f);
                    break;
                case "StonePlanet_Outdoors":
                    Portal(driven, 28f, false, (Clesh(), false), (Soldier(), false));
                    Walker(driven, RamWheel(true), 40f, 4f);
                    Walker(driven, Titan(), 50f, 4f);
                    break;
                case "StonePlanet_Underground":
                    DronePool(level.Root, LightningDrone(), 20f, 8f, 2, new Vector2(0f, -1f));
                    Walker(driven, Defender(), 45f, 6f);
                    Flyer(driven, GunDrone(), 80f, 5f);
                    break;
            }
        }

        // ---- placing ----

        /// <summary>A ground enemy standing at x, walking within x ± range (its hold limits), driven by the manager.</summary>
        public static EnemyGroundCore Walker(Transform manager, GameObject prefab, float x, float range)
        {
            var enemy = Object.Instantiate(prefab, new Vector3(x, 1f, 0f), Quaternion.identity, manager).GetComponent<EnemyGroundCore>();
            enemy.holdLimits = new ConstraintCoord(x - range, x + range);
            return enemy;
        }

        public static EnemyFlyCore Flyer(Transform manager, GameObject prefab, float x, float y) =>
            Object.Instantiate(prefab, new Vector3(x, y, 0f), Quaternion.identity, manager).GetComponent<EnemyFlyCore>();

        /// <summary>
        /// A portal (under the manager that drives it) and its enemies, which it spawns when the player enters. Each enemy
        /// is saved in the scene active or not: a ram wheel that does not patrol hides itself when the level starts.
        /// </summary>
        public static EnemyPortalSpawn Portal(Transform manager, float x, bool reappear, params (GameObject prefab, bool active)[] enemies)
        {
            GameObject go = Build.Object("Portal", manager, x, 1f);
            Trigger(go, 4f, 4f);
            var list = new List<EnemyCore>();
            for (int i = 0; i < enemies.Length; i++)
            {
                enemies[i].prefab.SetActive(enemies[i].active);
                GameObject enemy = Object.Instantiate(enemies[i].prefab, go.transform);
                enemy.transform.localPosition = new Vector3(2f * i - enemies.Length + 1f, 0f, 0f);
                list.Add(enemy.GetComponent<EnemyCore>());
            }
            return go.AddComponent<EnemyPortalSpawn>().Set("enemies", list).Set("spawnParticlePrefab", ParticlePrefab("PortalSpawn", 1f))
                .Set("isReappearance", reappear).Set("setHoldLimitsAroundPoint", true);
        }

        /// <summary>A nest that keeps up to max enemies alive between x ± range, one more each delay while it spawns.</summary>
        public static EnemySpawner Spawner(Transform root, string name, GameObject prefab, float x, float range, int max, float delay, bool spawning)
        {
            GameObject go = Build.Object(name, root, x, 1f);
            var spawner = go.AddComponent<EnemySpawner>().Set("enemyPrefab", prefab).Set("spawningDelay", delay).Set("maxAliveEnemiesNumber", max)
                .Set("spawnPoint", go.transform).Set("spawnSound", Sound("enemy_spawn")).Set("isSpawned", spawning);
            spawner.limitPointsForEnemy = new ConstraintCoord(x - range, x + range);
            return spawner;
        }

        // ---- the ground enemies ----

        public static GameObject Clesh() =>
            Ground<CleshController>("Clesh", 150f, 2.5f, 5f, 10f).Set("moveToTargetSpeedMultiplier", 1.8f).Set("delayForDamagingPlayer", 0.8f).gameObject;

        public static GameObject Soldier()
        {
            var soldier = Ground<EnemySoldierController>("Soldier", 250f, 2f, 4f, 12f);
            Gun(soldier.GetComponent<ShotsController>(), soldier.transform, 0.4f, 1.2f);
            return soldier.Set("runningClip", Sound("Soldier_run", 1f)).Set("attentionAudio", Sound("Soldier_attention"))
                .Set("allowAttackWhileRunning", true).Set("disableParticleOnDie", Particle("Glow", soldier.transform, true)).gameObject;
        }

        /// <summary>The titan: its walk is its Animator's default state, which tells the titan when it is entered again
        /// (after a push); a push is a 1.4 s state of its own.</summary>
        public static GameObject Titan()
        {
            var walk = Build.Clip("Run", 1f);
            walk.isLooping = true;
            var states = new RuntimeAnimatorController(walk, Build.Clip("PushTrig", 1.4f));
            states.AddBehaviour("Run", ScriptableObject.CreateInstance<AnimatorStateHandlerBehaviour>());
            var titan = Ground<EnemyTitanController>("Titan", 800f, 1.5f, 6f, 14f, states);
            ShotsController Hand(string name, float y)
            {
                var hand = Build.Object(name, titan.transform, 0f, y).AddComponent<ShotsController>();
                return Gun(hand, hand.transform, 0f, 0.3f);
            }
            return titan.Set("spawnHand1", Hand("Hand1", 0.8f)).Set("spawnHand2", Hand("Hand2", 0.2f)).Set("startAttackAudio", Sound("Titan_guns_on"))
                .Set("stopAttackAudio", Sound("Titan_guns_off")).Set("fireParticle", Particle("Fire", titan.transform, true)).gameObject;
        }

        public static GameObject Defender()
        {
            var defender = Ground<EnemyDefenderController>("Defender", 350f, 2.5f, 6f, 14f);
            Transform t = defender.transform;
            Transform front = t.Find("Body");   // the look, facing left unturned
            return defender.Set("grabTargetPosition", Build.Object("GrabPoint", front, -0.8f, 0.6f).transform).Set("grabPlayerSound", Sound("Defender_grab"))
                .Set("fallOnGround", Sound("Defender_fall")).Set("lightningAttack", Build.Object("Lightning", t).AddComponent<LightningBoltScript>())
                .Set("jatFire", Particle("JetFire", t, true)).Set("electroAttack", Particle("Electro", t, true))
                .Set("playerFreeExplosion", Particle("FreeExplosion", t, false)).Set("jetFireExplosion", Particle("JetExplosion", t, false)).gameObject;
        }

        /// <summary>The ram wheel: one that patrols, or one that waits hidden for a portal.</summary>
        public static GameObject RamWheel(bool patrol)
        {
            var wheel = Ground<EnemyRamWheelController>("RamWheel", 300f, 9f, 15f, 16f);
            Transform t = wheel.transform;
            return wheel.Set("attackSound", Sound("RamWheel_hit")).Set("wheelSprite", Build.Sprite("Wheel", t, 0f, 0f, 1.8f, 1.8f))
                .Set("gunSprite", Build.Sprite("Gun", t, 0f, 0.9f, 1f, 0.5f)).Set("smokeRun", Particle("Smoke", t, true))
                .Set("explosionParticle", Particle("Explosion", t, false)).Set("energyWheel", Particle("Energy", t, true))
                .Set("lighting", Particle("Lighting", t, true)).Set("isPatrol", patrol).Set("attackRange", 5f).gameObject;
        }

        static T Ground<T>(string name, float health, float speed, float damage, float zoneWidth, RuntimeAnimatorController states = null)
            where T : EnemyGroundCore
        {
            GameObject enemy = Entity(name);
            var body = enemy.AddComponent<Rigidbody2D>();
            body.gravityScale = 3f;
            body.freezeRotation = true;
            var feet = enemy.AddComponent<CircleCollider2D>();
            feet.radius = 0.9f;
            var groundCheck = Build.Object("GroundCheck", enemy.transform, 0f, -0.9f).AddComponent<CircleCollider2D>();
            groundCheck.isTrigger = true;
            groundCheck.radius = 0.3f;

            GameObject look = Build.Object("Body", enemy.transform);
            var animator = look.AddComponent<Animator>();
            animator.runtimeAnimatorController = states;
            look.AddComponent<SkeletonAnimatorUpdatable>();
            look.AddComponent<RendererGroundHandler>();
            look.AddComponent<SkeletonRagdoll2D>();
            look.AddComponent<RendererVisibleHandler>().toggleParentVisibleHandler = true;

            var enemyCore = enemy.AddComponent<T>();
            enemyCore.movementSpeed = speed;
            enemyCore.damage = damage;
            enemy.GetComponent<GroundCollisionEntity>().Set("groundCollision", groundCheck);
            enemy.GetComponent<StatsSystem>().Set("maxHealth", health).Set("effectDelay", 3f).Set("deactivateColliders", true);
            enemy.AddComponent<AttackEffectEntity>().effectPosition = Build.Object("EffectPosition", enemy.transform, 0f, 0.5f).transform;
            return Common(enemyCore, animator, new Rect(-zoneWidth / 2f, -1f, zoneWidth, 4f)).Set("colliderInTheFeet", feet)
                .Set("dropOnDie", new LootController.DropHandler()).Set("walkingClip", Sound(name + "_steps", 1f));
        }

        // ---- the flying drones ----

        /// <summary>The gun drone: in the scene it waits for the player in its zone; in a pool it bounces in the pool's bounds.</summary>
        public static GameObject GunDrone(bool inPool = false)
        {
            var drone = Fly<EnemyFlyDroneCasing>("GunDrone", 120f, 4f, 4f, inPool);
            Transform weapon = Build.Object("Weapon", drone.transform).transform;
            Gun(drone.GetComponent<ShotsController>(), weapon, 0f, 0.3f);
            return drone.Set("weaponTran", weapon).Set("safetyOffset", new Vector2(4f, 2.5f)).Set("randomOffset", true)
                .Set("droneParts", new[] { Part(drone.transform, "Propeller"), Part(drone.transform, "Casing") }).gameObject;
        }

        /// <summary>The lightning drone of the pools: it flies out of its pipe, then zaps a player near it.</summary>
        public static GameObject LightningDrone()
        {
            var drone = Fly<EnemyFlyLightningCasing>("LightningDrone", 100f, 4f, 5f, true);
            Transform t = drone.transform;
            drone.fireRate = 1.2f;
            return drone.Set("safetyOffset", new Vector2(1f, 2.5f)).Set("weaponTran", Build.Object("Head", t).transform).Set("LightingEnd", Build.Object("BoltEnd", t).transform)
                .Set("lightningBolt", Build.Object("Bolt", t).AddComponent<LightningBoltScript>())
                .Set("attackSound", Audio(Build.Object("Zap", t), "LightningDrone_zap"))
                .Set("lightningHead", Build.Object("HeadBolt", t).AddComponent<LightningBoltScript>())
                .Set("ParticleAttack1", Particle("Attack1", t, false)).Set("ParticleAttack2", Particle("Attack2", t, false))
                .Set("leftHeadParticle", Particle("LeftHead", t, true)).Set("rightHeadParticle", Particle("RightHead", t, true))
                .Set("objectInFace", Part(t, "Shard")).gameObject;
        }

        /// <summary>
        /// A drone pool whose pipe is at (x, y), its drones flying out along the tunnel; it holds some drones already.
        /// Stepping into the area below it sends one drone (the inspector wires the area's OnEnter to ActivateDrone()).
        /// </summary>
        public static EnemyFlyDronesPoolManager DronePool(Transform root, GameObject dronePrefab, float x, float y, int held, Vector2 tunnel)
        {
            GameObject go = Build.Object("DronePool", root, x, y);
            for (int i = 0; i < held; i++) Object.Instantiate(dronePrefab, go.transform);
            GameObject deathPrefab = ParticlePrefab("DroneDeath", 1f);
            deathPrefab.AddComponent<ParticleInPool>();
            var deaths = Build.Object("DroneDeaths", root).AddComponent<ParticlePoolManager>();
            deaths.particlePrefab = deathPrefab;

            var pool = go.AddComponent<EnemyFlyDronesPoolManager>().Set("deathAudioClip", Sound("drone_death")).Set("deathParticles", deaths)
                .Set("spawnPointsElem", new[] { new EnemyFlyDronesPoolManager.SpawnDirection { spawnPoint = go.transform, tunelDirection = tunnel } })
                .Set("maxSpawnedDrones", 6).Set("timeDelayPerSpawn", 0.8f);
            pool.prefabFly = dronePrefab;
            var area = Build.Object("DroneArea", root, x, 2f).AddComponent<PlayerInArea>();
            Trigger(area.gameObject, 6f, 4f);
            area.OnEnter = new UnityEngine.Events.UnityEvent();
            area.OnEnter.AddListener(pool.ActivateDrone);
            return pool;
        }

        static T Fly<T>(string name, float health, float speed, float damage, bool inPool) where T : EnemyFlyCore
        {
            GameObject drone = Entity(name);
            drone.AddComponent<Rigidbody2D>().gravityScale = 0f;
            drone.GetComponent<Rigidbody2D>().freezeRotation = true;
            drone.AddComponent<CircleCollider2D>().radius = 0.6f;
            Audio(drone, name + "_alarm");
            SpriteRenderer look = Build.Sprite("Body", drone.transform, 0f, 0f, 1.2f, 1f);
            var animator = look.gameObject.AddComponent<Animator>();
            look.gameObject.AddComponent<RendererFlyHandler>();
            var visible = look.gameObject.AddComponent<RendererVisibleHandler>();
            visible.toggleSpineValidByVisible = false;
            visible.toggleParentVisibleHandler = true;

            var core = drone.AddComponent<T>();
            core.movementSpeed = speed;
            core.damage = damage;
            core.fireRate = 0.8f;
            drone.GetComponent<StatsSystem>().Set("maxHealth", health).Set("effectDelay", 1.5f).destroyOnDie = !inPool;
            drone.AddComponent<AttackEffectEntity>().effectPosition = drone.transform;
            return Common(core, animator, new Rect(-7f, -8f, 14f, 10f)).Set("inPool", inPool);
        }

        // ---- the parts ----

        /// <summary>An enemy's root: tagged and on the enemies' layer (what shots, kicks and bombs look for).</summary>
        static GameObject Entity(string name)
        {
            GameObject enemy = EngineHost.Prefab(name);
            enemy.tag = "Enemy";
            enemy.layer = EnemyLayer;
            return enemy;
        }

        /// <summary>What every enemy has: its look's animator, the stunned stars, the "!" label and the anger zone (a rect
        /// around the enemy).</summary>
        static T Common<T>(T enemy, Animator animator, Rect zone) where T : EnemyCore
        {
            GameObject stunned = Build.Object("StunnedEffect", enemy.transform, 0f, 1.4f);
            stunned.SetActive(false);
            SpriteRenderer label = Build.Sprite("Attention", enemy.transform, 0f, 2.2f, 0.4f, 0.8f);
            label.color = Color.clear;
            GameObject area = Build.Object("AngerZone", enemy.transform, zone.center.x, zone.center.y);
            area.layer = 2;   // Ignore Raycast
            return enemy.Set("animator", animator).Set("stunnedEffect", stunned).Set("attentionLabel", label)
                .Set("isRandomOffsetSizeAngerZone", true).Set("colliderAngerZone", Trigger(area, zone.width, zone.height));
        }

        /// <summary>A gun: its bullets are particles that hit the player's layer (and stop at the ground).</summary>
        static ShotsController Gun(ShotsController gun, Transform parent, float y, float burst)
        {
            GameObject prefab = ParticlePrefab(gun.name + "Bullets", burst);
            var particles = prefab.GetComponent<ParticleSystem>();
            particles.startSpeed = 18f;
            particles.startLifetime = 1.2f;
            particles.emissionRate = 4f;
            var collision = particles.collision;
            collision.enabled = true;
            collision.sendCollisionMessages = true;
            collision.collidesWith = (1 << EntityLayer) | (1 << GroundLayer);
            prefab.AddComponent<BulletsParticleControll>().Set("shootSounds", new[] { Sound(gun.name + "_shot", 0.3f) });
            return gun.Set("prefabBullets", prefab).Set("bulletsSpawn", Build.Object("Muzzle", parent, 0f, y).transform);
        }

        static GameObject Part(Transform parent, string name)
        {
            GameObject part = Build.Sprite(name, parent, 0f, 0f, 0.5f, 0.5f).gameObject;
            part.SetActive(false);
            return part;
        }

        static AudioSource Audio(GameObject go, string clip)
        {
            var source = go.AddComponent<AudioSource>();
            source.clip = Sound(clip);
            return source;
        }

        // ---- eggs, cocoons ----

        /// <summary>A Clesh egg on the ground; when it hatches, its spawner brings out the Clesh.</summary>
        public static CleshEgg Egg(Transform root, float x, EnemySpawner spawner)
        {
            GameObject prefab = Entity("CleshEgg");
            prefab.AddComponent<Rigidbody2D>().freezeRotation = true;
            var shell = prefab.AddComponent<BoxCollider2D>();
            shell.size = new Vector2(1f, 1.4f);
            GameObject look = Build.Sprite("Body", prefab.transform, 0f, 0f, 1f, 1.4f).gameObject;
            var visible = look.AddComponent<RendererVisibleHandler>();
            visible.toggleSpineValidByVisible = false;
            visible.toggleParentVisibleHandler = true;
            var egg = prefab.AddComponent<CleshEgg>().Set("enemySpawner", spawner);
            egg.animator = look.AddComponent<Animator>();
            egg.entityCollider = shell;
            egg.spawnEnemySound = Sound("CleshEgg_hatch");
            egg.spawnOnCollision = true;
            return Object.Instantiate(prefab, new Vector3(x, 0.7f, 0f), Quaternion.identity, root).GetComponent<CleshEgg>();
        }

        /// <summary>A cocoon hanging at x: it takes damage only while in sight; its anger zone shows the "!" as the player
        /// comes near.</summary>
        public static CocoonController Cocoon(Transform root, float x)
        {
            GameObject prefab = Entity("Cocoon");
            prefab.AddComponent<CircleCollider2D>().radius = 1f;
            prefab.AddComponent<CircleCollider2D>().offset = new Vector2(0f, 1f);
            prefab.AddComponent<StatsSystem>().Set("maxHealth", 150f).destroyOnDie = false;
            GameObject alive = Build.Object("Alive", prefab.transform);
            var aliveAnimator = alive.AddComponent<Animator>();
            GameObject dead = Build.Object("Dead", prefab.transform);
            var deadAnimator = dead.AddComponent<Animator>();
            dead.SetActive(false);
            GameObject zone = Build.Object("AngerZone", prefab.transform, 0f, -1f);
            zone.layer = 2;
            Trigger(zone, 8f, 4f);
            SpriteRenderer label = Build.Sprite("Attention", zone.transform, 0f, 3.5f, 0.4f, 0.8f);
            label.color = Color.clear;
            var angerZone = zone.AddComponent<AngerZoneController>().Set("multiplSize", 1.5f).Set("attentionLabelSpriteRenderer", label);
            prefab.AddComponent<CocoonController>().Set("aliveAnimator", aliveAnimator).Set("deathAnimator", deadAnimator)
                .Set("angerZoneController", angerZone).Set("meshRenderer", alive.AddComponent<MeshRenderer>());
            return Object.Instantiate(prefab, new Vector3(x, 3f, 0f), Quaternion.identity, root).GetComponent<CocoonController>();
        }

        // ---- the developers' test panel ----

        /// <summary>
        /// The developers' panel for trying enemies (their test scene's canvas): pick a prefab, type its health, damage and
        /// speed, and spawn it at the spawn point.
        /// </summary>
        public static TestingEnemiesConfig EnemiesTestPanel(Vector3 spawnPoint, params GameObject[] prefabs)
        {
            Canvas canvas = Build.Canvas("EnemiesTestCanvas");
            RectTransform panel = Build.Rect("EnemiesTestPanel", canvas.transform, -700f, 0f, 400f, 600f);
            var select = Build.Rect("Enemy", panel, 0f, 240f, 360f, 60f).gameObject.AddComponent<Dropdown>();
            foreach (GameObject prefab in prefabs) select.options.Add(new Dropdown.OptionData(prefab.name));
            InputField Field(string name, float y) => Build.Rect(name, panel, 0f, y, 360f, 60f).gameObject.AddComponent<InputField>();
            GameObject go = Build.Object("EnemiesTest");
            go.SetActive(false);
            var config = go.AddComponent<TestingEnemiesConfig>();
            config.enemiesPrefabs = new List<GameObject>(prefabs);
            config.spawnEnemyPoint = Build.Object("EnemySpawnPoint", null, spawnPoint.x, spawnPoint.y).transform;
            config.selectEnemy = select;
            config.HP = Field("HP", 160f);
            config.DMG = Field("DMG", 80f);
            config.MS = Field("MS", 0f);
            select.onValueChanged.AddListener(config.OnSelectedEnemy);
            Build.Button("SpawnButton", panel, 0f, -120f, config.SpawnCurrentEnemy);
            go.SetActive(true);
            return config;
        }
    }
}
