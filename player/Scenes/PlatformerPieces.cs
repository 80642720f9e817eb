// The platformer levels' shared pieces, placed in the levels whose scripts use them: damage zones, loot boxes,
// breakable walls, the exits (checkpoints that change scene, doors, the elevator, the bunker gate, the friend dog),
// player areas, the jungle boss's pylon, pools and spawners, moving platforms and the conveyor, hazards and props,
// backgrounds and decoration. The shared level has the ground from x -20 to 100 (top at y 0) and checkpoints at 30 and
// 60; the pieces stand between x 5 and 28 (in a boss's arena where its fight leaves room), and the exits at the far
// end. A planet's background is part of its camera (the prefab of the planet's first scene, kept through its scenes), its
// layers moved against the camera's moves.
// PlatformerLevels.Level places the pieces before the scene's hook, which finds them under Level by name (Pylon,
// CrystalSpawn, Conveyor, PushPlatform) or builds its own with the public builders here.
using System;
using System.Collections.Generic;
using FenveFen;
using Platformer;
using Platformer.Attack;
using Platformer.Background;
using Platformer.LevelLogic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using static GamePlayer.PlatformerLevels;

namespace GamePlayer
{
    public static class PlatformerPieces
    {
        /// <summary>
        /// Each scene's pieces, placed once per load. A scene missing here has none.
        /// </summary>
        static readonly Dictionary<Scenes, Action<SharedLevel>> scenes = new Dictionary<Scenes, Action<SharedLevel>>
        {
            [Scenes.IcePlanet_Turret] = l => Gate(l, 80f),
            [Scenes.IcePlanet_BunkerPart1] = l => { Bunker(l); Door(l, Scenes.IcePlanet_Part2); },
            [Scenes.IcePlanet_Part2] = l => { ArrivalCheckpoint(l, 20); Exit(l, Scenes.IcePlanet_BunkerBoss); },
            [Scenes.JunglePlanet_Forest] = l => { Forest(l); Exit(l, Scenes.JunglePlanet_Cave); },
            [Scenes.JunglePlanet_Cave] = l => { Thorns(l, 10f); LootBox(l, 20f); Door(l, Scenes.JunglePlanet_Tree); },
            [Scenes.JunglePlanet_Tree] = l => { RottenLog(l, 10f); Bramble(l, 20f); Door(l, Scenes.JunglePlanet_BossFight); },
            [Scenes.JunglePlanet_BossFight] = l => { BossCheckpoint(l, Pylon(l, 34f)); FriendDog(l, 90f); },   // the pylon past the boss's way
            [Scenes.LavaPlanet_Start] = l => { Lava(l, 12f); Smoke(l); Exit(l, Scenes.LavaPlanet_Part2); },
            [Scenes.LavaPlanet_Part2] = l => Exit(l, Scenes.LavaPlanet_Boss),
            [Scenes.LavaPlanet_Boss] = l => CrystalSpawn(l),
            [Scenes.WaterPlanet_Start] = l => { Globe(l); Exit(l, Scenes.WaterPlanet_Part2); },
            [Scenes.WaterPlanet_Part2] = l => { SpruteHead(l, 16f); Exit(l, Scenes.WaterPlanet_Boss); },
            [Scenes.WaterPlanet_Boss] = l => PushPlatform(l, "PushPlatform", 64f, 74f),   // past the boss's arena, its room and turret
            [Scenes.StonePlanet_Outdoors] = l => { AreaPlatform(l, 8f); Lift(l, 24f); Mountains(l); Elevator(l); },
            [Scenes.StonePlanet_Underground] = l => { Rockfall(l, 14f); Walls(l, 24f); Door(l, Scenes.StonePlanet_Boss); },
            [Scenes.StonePlanet_Boss] = l => Conveyor(l, -9f, 26f, 2f),   // from under the boss's saw
        };

        /// <summary>The running scene's pieces.</summary>
        public static void Place(SharedLevel level)
        {
            // Scenes whose name is not a Scenes value, or that have no entry, get no pieces.
            if (Enum.TryParse(SaveManager.GetCurrSceneName(), out Scenes scene) && scenes.TryGetValue(scene, out var pieces))
                pieces(level);
        }

        static GameObject Solid(string name, Transform parent, float x, float y, float width, float height, string tag, int layer)
        {
            GameObject go = Build.Sprite(name, parent, x, y, width, height).gameObject;
            go.tag = tag;
            go.layer = layer;
            go.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
            return go;
        }

        /// <summary>A blank placeholder sprite (a second look of a sprite).</summary>
        internal static Sprite Art(string name) => Sprite.Create(new Texture2D(100, 100) { name = name }, new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f));

        static T Zone<T>(SharedLevel level, string name, float x, float width, float height) where T : Component
        {
            // The zone is centred at half its height, so its bottom rests on the ground's top at y
            // 0. Thorns, 1 high, span 0 to 1.
            GameObject go = Build.Sprite(name, level.Root, x, height / 2f, width, height).gameObject;
            Trigger(go, width, height);
            return go.AddComponent<T>();
        }

        // ---- damage zones ----

        /// <summary>Thorns on the ground: a hit as the player steps in.</summary>
        static void Thorns(SharedLevel level, float x) => Zone<DamageOnCollision>(level, "Thorns", x, 2f, 1f).damage = 20f;

        /// <summary>A lava pool: burns while the player stands in it.</summary>
        static void Lava(SharedLevel level, float x) => Zone<DOTOnStay>(level, "LavaPool", x, 3f, 0.6f).damage = 8f;

        /// <summary>A thorny bramble that throws the player back.</summary>
        static void Bramble(SharedLevel level, float x)
        {
            var bramble = Zone<ForceOnCollision>(level, "Bramble", x, 1.5f, 2f);
            bramble.damage = 10f;
            bramble.force = new Vector2(8f, 6f);
        }

        // ---- loot boxes and breakable walls ----

        /// <summary>A loot box against a rock, on the enemies' layer (kicked and shot), with the pieces it breaks into.</summary>
        static void LootBox(SharedLevel level, float x)
        {
            // The rock is 3 high, centred at 1.5, so it stands on the ground, to the right of the
            // box.
            Solid("Rock", level.Root, x + 1.5f, 1.5f, 1f, 3f, "Ground", GroundLayer);
            GameObject box = Solid("LootBox", level.Root, x, 0.5f, 1f, 1f, "Untagged", EnemyLayer);
            for (int i = 0; i < 4; i++)
            {
                // The pieces form a 2 by 2 grid of quarters around the box's centre. i % 2 picks
                // the column and i / 2 (integer division) picks the row, so i = 3 lands at (0.25,
                // 0.25). They stay hidden until the box breaks.
                GameObject piece = Solid("Piece" + i, box.transform, i % 2 * 0.5f - 0.25f, i / 2 * 0.5f - 0.25f, 0.4f, 0.4f, "DestroedEntity", DestroyedLayer);
                piece.AddComponent<Rigidbody2D>().mass = 0.2f;
                piece.SetActive(false);
            }
            box.AddComponent<BoxController>().Set("chanceDrop", 5f).Set("effectOnDie", ParticlePrefab("BoxDust"));
        }

        /// <summary>Two rock walls in a chain that only the howitzer breaks, and the collider that blocks the way through them:
        /// from the first wall's middle and made after the walls, so that the bullets reach the wall first, even from its face.</summary>
        static void Walls(SharedLevel level, float x)
        {
            CrushedWall next = null;
            var walls = new CrushedWall[2];
            // The walls are built back to front so that each wall's nextCrushedWall is the one
            // after it, already made. Wall 0 links to wall 1, and wall 1 is the last part with no
            // next wall.
            for (int i = 1; i >= 0; i--)
            {
                GameObject wall = Build.Sprite("Wall" + i, level.Root, x + i * 1.5f, 3f, 1.5f, 6f).gameObject;
                wall.layer = EnemyLayer;
                wall.AddComponent<StatsSystem>().destroyOnDie = false;
                next = walls[i] = wall.AddComponent<CrushedWall>().Set("mainRenders", new[] { wall.GetComponent<SpriteRenderer>() })
                    .Set("nextCrushedWall", next).Set("weaponType", AttackType.Howitzer)
                    .Set("nextOffsetBlockWay", 1.5f).Set("isLastPart", i == 1);
                Trigger(wall, 1.5f, 6f);
            }
            // The collider spans x to x + 2.25, from the first wall's middle to the far face of
            // the second wall (wall 0 covers x - 0.75 to x + 0.75, wall 1 covers x + 0.75 to x +
            // 2.25). It is made after the walls, and only its collider acts, since its sprite is
            // hidden.
            var blockWay = Solid("BlockWay", level.Root, x + 1.125f, 3f, 2.25f, 6f, "Ground", GroundLayer).GetComponent<BoxCollider2D>();
            blockWay.GetComponent<SpriteRenderer>().enabled = false;
            // Every wall holds the same blocking collider.
            foreach (var wall in walls) wall.Set("blockWay", blockWay);
        }

        // ---- checkpoints and exits ----

        /// <summary>The checkpoint at the far end that takes the player on to the planet's next scene.</summary>
        static void Exit(SharedLevel level, Scenes next)
        {
            // At x 95, short of the ground's end at 100. The trigger spans y -1 to 3.
            GameObject go = Build.Object("Exit", level.Root, 95f, 1f);
            Trigger(go, 2f, 4f);
            // The Animator is added here and handed to the save point.
            go.AddComponent<SavePointPlayer>().Set("isChangeScene", true).Set("goToScene", next).Set("_Animator", go.AddComponent<Animator>());
        }

        static void Door(SharedLevel level, Scenes target)
        {
            // The door is centred at y 2 and is 4 high, so its bottom is on the ground.
            GameObject door = Build.Sprite("Door", level.Root, 95f, 2f, 2f, 4f).gameObject;
            Trigger(door, 2f, 4f);
            door.AddComponent<DoorSceneLoader>().Set("targetScene", target);
        }

        /// <summary>The bunker's gate: the player walks in and the two halves slide open.</summary>
        static void Gate(SharedLevel level, float x)
        {
            GameObject gate = Build.Object("BunkerGate", level.Root, x, 2f);
            Trigger(gate, 2f, 4f);
            gate.AddComponent<GateInBunker>().Set("leftGate", Build.Sprite("LeftGate", gate.transform, -7.5f, 1f, 2f, 6f).transform)
                .Set("rightGate", Build.Sprite("RightGate", gate.transform, -3.4f, 1f, 2f, 6f).transform);
        }

        /// <summary>The elevator down to the underground, in a shaft past the ground's end.</summary>
        static void Elevator(SharedLevel level)
        {
            // The cabin spans 100 to 105, past the ground's end at 100, with its top at y 0 level
            // with the ground. It goes down to y -6.
            GameObject cabin = Solid("Elevator", level.Root, 102.5f, -0.25f, 5f, 0.5f, "Ground", GroundLayer);
            cabin.AddComponent<Rigidbody2D>().isKinematic = true;
            GameObject enter = Build.Object("ElevatorEnter", cabin.transform, 0f, 2f);
            Trigger(enter, 2f, 3f);
            var elevator = enter.AddComponent<ElevatorEnter>().Set("soundActive", Sound("elevator", 3f));
            elevator.elevatorRigidbody = cabin.GetComponent<Rigidbody2D>();
            elevator.endPositionY = -6f;
        }

        /// <summary>The friend at the far end of the boss's arena, dropped from above: it lands, and the player who reaches it
        /// (the boss's death has ended the planet) goes to the final comic.</summary>
        static void FriendDog(SharedLevel level, float x)
        {
            // A dynamic body on layer 0, started at y 12, so it falls onto the ground.
            GameObject friend = Solid("FriendDog", level.Root, x, 12f, 1.2f, 1f, "Untagged", 0);
            friend.AddComponent<Rigidbody2D>();
            GameObject paws = Build.Object("Paws", friend.transform);
            Trigger(paws, 1.2f, 1f);
            paws.AddComponent<FriendDogController>();
        }

        /// <summary>The start of a scene reached from the last: the checkpoint sold on arrival, at that price.</summary>
        static void ArrivalCheckpoint(SharedLevel level, int price) => level.SpawnPoints[0].gameObject.AddComponent<SimpleSavePoint>().crystalPrice = price;

        /// <summary>The first checkpoint of the jungle boss's arena: a continuation from a later one raises the pylon.</summary>
        static void BossCheckpoint(SharedLevel level, MoveToPointThis pylon)
        {
            // This needs at least two spawn points in the level.
            GameObject point = level.SpawnPoints[1].gameObject;
            // DestroyImmediate removes the old save point at once, so in this frame the point has
            // only the jungle boss's component, not both.
            UnityEngine.Object.DestroyImmediate(point.GetComponent<SavePointPlayer>());
            // The point must have the children Switch and Active1 to Active3, each with a
            // ParticleSystem; if one is missing, Find gives null and GetComponent throws.
            var boss = point.AddComponent<SpawnPointInJungleBoss>().Set("middlePillone", pylon).Set("activateSound", Sound("checkpoint"))
                .Set("_Animator", point.GetComponent<Animator>()).Set("deactivateOnAlready", new GameObject[0])
                .Set("particleOnSwitchScene", point.transform.Find("Switch").GetComponent<ParticleSystem>());
            for (int i = 1; i <= 3; i++) boss.Set("particlesOnActive" + i, point.transform.Find("Active" + i).GetComponent<ParticleSystem>());
        }

        // ---- player areas, moving platforms and the conveyor ----

        /// <summary>A platform that runs while the player is in the area before it.</summary>
        static void AreaPlatform(SharedLevel level, float x)
        {
            // The platform starts at x + 8 and runs between x + 4 and x + 12. The area, 4 wide at
            // x, covers x - 2 to x + 2. For x = 8, the area covers 6 to 10 and the platform runs
            // 12 to 20.
            GameObject platform = Build.Sprite("Platform", level.Root, x + 8f, 3f, 3f, 0.5f).gameObject;
            var move = platform.AddComponent<EndlessMove>().Set("limits", new ConstraintCoord(x + 4f, x + 12f)).Set("facingRight", true)
                .Set("speed", 2f);
            GameObject top = Solid("Top", platform.transform, 0f, 0f, 3f, 0.5f, "Movable", GroundLayer);
            top.AddComponent<MovableChildCollider>().movableHandler = move;
            var area = Zone<PlayerInArea>(level, "PlatformArea", x, 4f, 4f);
            area.OnEnter = new UnityEvent();
            area.OnExit = new UnityEvent();
            area.OnEnter.AddListener(() => move.SetActive(true));
            // Leaving the area stops the platform where it stands.
            area.OnExit.AddListener(() => move.SetActive(false));
        }

        /// <summary>A lift, flush with the ground, that starts going up and down once the player steps on it; the pole under
        /// it stretches with it.</summary>
        static void Lift(SharedLevel level, float x)
        {
            // The lift's top is at y 0, flush with the ground. Its limits apply to its centre, so
            // the top rises to 5.25.
            GameObject lift = Solid("Lift", level.Root, x, -0.25f, 3f, 0.5f, "Ground", GroundLayer);
            lift.AddComponent<Rigidbody2D>().isKinematic = true;
            var move = lift.AddComponent<EndlessMovePhisic>().Set("limits", new ConstraintCoord(-0.25f, 5f)).Set("isMoveHorizontal", false)
                .Set("facingRight", true).Set("speed", 1.5f);
            GameObject step = Build.Object("StepOn", lift.transform, 0f, 1f);
            Trigger(step, 2f, 1f);
            var area = step.AddComponent<PlayerInArea>();
            area.OnEnter = new UnityEvent();
            // Only entry is wired; once started, nothing here stops the lift.
            area.OnEnter.AddListener(() => move.SetActive(true));
            // At scale 1, the pole's sprite spans -1 to 0, under the lift, and it is scaled
            // towards the lift.
            GameObject pole = Build.Object("Pole", level.Root, x, -1f);
            Build.Sprite("PoleSprite", pole.transform, 0f, 0.5f, 0.3f, 1f);
            pole.AddComponent<ScaleObjectByPoint>().scalePoint = lift.transform;
        }

        /// <summary>A conveyor belt raised off the ground: its surface carries what stands on it, its belt scrolls along.</summary>
        public static ConveyorLogic Conveyor(SharedLevel level, float from, float to, float speed)
        {
            // This expects to > from; otherwise the width is negative. The stone boss's -9 to 26
            // gives a width of 35, centred at 8.5.
            float width = to - from;
            // The belt is centred at y 0 and is 1 high, so its top is at 0.5, above the ground.
            GameObject belt = Solid("Conveyor", level.Root, (from + to) / 2f, 0f, width, 1f, "Movable", GroundLayer);
            // Without usedByEffector, the SurfaceEffector2D would not act on this collider.
            belt.GetComponent<BoxCollider2D>().usedByEffector = true;
            belt.AddComponent<SurfaceEffector2D>().speed = speed;
            GameObject tiles = Build.Object("Belt", belt.transform);
            // Three tiles at -width, 0 and +width, so the scrolling belt leaves no gap at either
            // end.
            for (int i = -1; i <= 1; i++) Build.Sprite("BeltTile", tiles.transform, i * width, 0f, width, 1f);
            belt.AddComponent<BackgroundPlatformer>().BGLayers = new[] { new BackgroundPlatformer.BackgroundPlatformerParams()
                .Set("spritesParent", tiles.transform).Set("scrollSpeed", speed) };
            return belt.AddComponent<ConveyorLogic>();
        }

        /// <summary>A platform that sweeps the ground and shocks and throws back the player it touches.</summary>
        public static WaterBossPushPlatform PushPlatform(SharedLevel level, string name, float from, float to)
        {
            // The platform is centred at 0.75 and is 1.5 high, so it stands on the ground and
            // sweeps from `from` to `to`.
            GameObject platform = Solid(name, level.Root, from, 0.75f, 2f, 1.5f, "Ground", GroundLayer);
            platform.AddComponent<Rigidbody2D>().isKinematic = true;
            // The shock trigger (2.4 by 1.9) is larger than the 2 by 1.5 body, so it reaches the
            // player before the solid does.
            Trigger(Build.Object("Shock", platform.transform), 2.4f, 1.9f);
            Transform bolt = Build.Object("Lightning", platform.transform, 0f, 1f).transform;
            return platform.AddComponent<WaterBossPushPlatform>().Set("limits", new ConstraintCoord(from, to)).Set("isActive", true)
                .Set("facingRight", true).Set("speed", 2f).Set("force", new Vector2(10f, 8f)).Set("damage", 15f)
                .Set("lightningAttack", bolt.gameObject.AddComponent<LightningBoltScript>()).Set("targetLightningPosition", bolt);
        }

        // ---- the pylon, pools and spawners ----

        /// <summary>The jungle boss's middle pylon: sunk in the ground, it rises by its three points.</summary>
        public static MoveToPointThis Pylon(SharedLevel level, float x)
        {
            // The pylon is centred at y -3 and is 6 high, so it spans -6 to 0: fully sunk, with
            // its top flush with the ground.
            GameObject pylon = Solid("Pylon", level.Root, x, -3f, 2f, 6f, "Ground", GroundLayer);
            pylon.AddComponent<Rigidbody2D>().isKinematic = true;
            var points = new Transform[3];
            // The points hang under Level, not the pylon, so they stay put while it moves. They
            // sit at y -1, 1 and 3, two apart. A pylon centred on the top point spans 0 to 6.
            for (int i = 0; i < 3; i++) points[i] = Build.Object("PylonPoint" + i, level.Root, x, -1f + 2f * i).transform;
            return pylon.AddComponent<MoveToPointThis>().Set("points", points).Set("piloneSound", Sound("pylon", 1.5f));
        }

        /// <summary>Stones that fall from the roof now and then, hurt the player and go back to their pool on the ground.</summary>
        static void Rockfall(SharedLevel level, float x)
        {
            GameObject roof = Build.Object("Rockfall", level.Root, x, 10f);
            var pool = roof.AddComponent<PoolManager>();
            // The stones fall from the roof at y 10, with 3 seconds between drops.
            pool.spawnDelay = 3f;
            for (int i = 0; i < 2; i++)
            {
                GameObject stone = Solid("Stone" + i, roof.transform, 0f, 0f, 0.8f, 0.8f, "EnemyBomb", EnemyLayer);
                stone.AddComponent<Rigidbody2D>();
                stone.AddComponent<StatsSystem>().destroyOnDie = false;
                var damage = stone.AddComponent<DamageOnCollision>();
                damage.damage = 10f;
                // Ground is a target too, so a stone that misses the player ends on the floor.
                damage.targetTags = new[] { "Player", "Ground" };
                damage.destroySelfOnCollision = true;
                stone.AddComponent<ElementInPull>();
            }
        }

        /// <summary>The lava boss's crystals that it raises around the player: one in the pool, more made from the prefab.</summary>
        public static SpawnNearThePlayer CrystalSpawn(SharedLevel level)
        {
            GameObject spawn = Build.Object("CrystalSpawn", level.Root);
            GameObject pooled = Build.Object("EmergingCrystal", spawn.transform);
            pooled.SetActive(false);   // woken when raised
            Crystal(pooled);
            // The prefab itself gets a crystal's parts, and the spawner makes its further crystals
            // from it; the pooled crystal is built the same way.
            return spawn.AddComponent<SpawnNearThePlayer>().Set("emergingCrystalPrefab", Crystal(EngineHost.Prefab("EmergingCrystal")));
        }

        /// <summary>A crystal: its body (hit on the enemies' layer) that shrinks with its health, its spire and its lava spot.</summary>
        static GameObject Crystal(GameObject crystal)
        {
            // The body is centred at y 1 and is 2 high, so it spans 0 to 2 above the crystal's
            // foot.
            GameObject scale = Solid("Scale", crystal.transform, 0f, 1f, 1f, 2f, "Enemy", EnemyLayer);
            scale.AddComponent<StatsSystem>().destroyOnDie = false;
            crystal.AddComponent<EmergingCrystal>().Set("scaleTransform", scale.transform)
                .Set("piloneSpriteTran", Build.Sprite("Spire", scale.transform, 0f, 0f, 1f, 2f).transform)
                .Set("lavaSpot", Build.Sprite("LavaSpot", crystal.transform, 0f, 0f, 1.5f, 0.2f)).Set("distanceY", 2f);
            return crystal;
        }

        // ---- hazards and props ----

        /// <summary>A rotten log across the way that crumbles once the player bumps into it.</summary>
        static void RottenLog(SharedLevel level, float x)
        {
            GameObject log = Solid("RottenLog", level.Root, x, 0.6f, 1f, 1.2f, "Ground", GroundLayer);
            var animation = log.AddComponent<Animation>();
            animation.clips = new[] { Build.Clip("Crumble", 1f) };
            var crumble = log.AddComponent<ActivateAnimationOnCollision>();
            crumble.mainAnimator = animation;
            crumble.animationName = "Crumble";
            crumble.destroyDelay = 1f;
        }

        /// <summary>The sprute's head hanging in the air: its eyes follow the player, five shots drop it.</summary>
        static void SpruteHead(SharedLevel level, float x)
        {
            GameObject head = Solid("SpruteHead", level.Root, x, 5f, 3f, 1f, "Untagged", EnemyLayer);
            head.AddComponent<Rigidbody2D>().isKinematic = true;
            head.AddComponent<SpruteHeadPlatform>().Set("spruteEyeRight", Build.Sprite("EyeRight", head.transform, 0.6f, -0.2f, 0.4f, 0.4f))
                .Set("spruteEyeLeft", Build.Sprite("EyeLeft", head.transform, -0.6f, -0.2f, 0.4f, 0.4f));
        }

        // ---- backgrounds and decoration ----

        /// <summary>The planet's background: a part of its camera.</summary>
        static Transform Background(SharedLevel level) => Build.Object("Background", level.Camera.mainCameraPrefab.transform).transform;

        /// <summary>The jungle: two parallax layers (the far one drifting), the plants and lamp on the near one, a ship
        /// now and then falling far away.</summary>
        static void Forest(SharedLevel level)
        {
            Transform root = Background(level);
            // The far layer has 20-wide tiles, follows a fifth of the camera's moves and drifts at
            // 0.2. The near layer has 8-wide tiles, follows half the camera's moves and does not
            // drift.
            BackgroundPlatformer.BackgroundPlatformerParams far = Layer(root, "FarLayer", 20f, 0.2f, 0.2f), near = Layer(root, "NearLayer", 8f, 0.5f, 0f);
            root.gameObject.AddComponent<BackgroundPlatformer>().BGLayers = new[] { far, near };
            // This finds the layer by the name Layer gave it; the two names must match.
            Transform plants = root.Find("NearLayer");

            SpriteRenderer glow = Build.Sprite("GlowingPlant", plants, -3f, -2f);
            var scale = glow.gameObject.AddComponent<EndlessScale>();
            scale.minimalScale = 0.5f;
            scale.mainRendere = glow;

            Build.Sprite("Fan", plants, 3f, 2f).gameObject.AddComponent<EndlessRotation>();

            SpriteRenderer lamp = Build.Sprite("Lamp", plants, 0f, 3f);
            lamp.gameObject.AddComponent<LightBlinking>().Set("delayTime", 3f).elements.Add(
                new LightBlinking.LightBlinkingElement { renderer = lamp, toggleColor = new Color(1f, 0.8f, 0.3f) });

            GameObject fall = Build.Object("ShipFall", root);
            GameObject wreck = Build.Object("Wreck", fall.transform, 6f, -3f);
            GameObject ship = Build.Sprite("Ship", fall.transform, -6f, 4f).gameObject;
            // The ship stays hidden until it falls. It starts where ShipStart is, at (-6, 4).
            ship.SetActive(false);
            fall.AddComponent<SpaceShipFallBG>().Set("delayTime", 4f).Set("skeletonAnimation", wreck.AddComponent<SkeletonAnimation>())
                .Set("startPosition", Build.Object("ShipStart", fall.transform, -6f, 4f).transform).Set("spaceShip", ship.transform);
        }

        /// <summary>A layer of three tiles; it moves by that part of the camera's moves against them, and drifts.</summary>
        static BackgroundPlatformer.BackgroundPlatformerParams Layer(Transform root, string name, float tile, float cameraOffset, float scrollSpeed)
        {
            GameObject layer = Build.Object(name, root);
            // Three tiles at -tile, 0 and +tile, each 12 high, so the layer shows no edge as it
            // shifts.
            for (int i = -1; i <= 1; i++) Build.Sprite(name + "Tile", layer.transform, i * tile, 0f, tile, 12f);
            return new BackgroundPlatformer.BackgroundPlatformerParams()
                .Set("spritesParent", layer.transform).Set("scaleOffsetCamera", new Vector2(cameraOffset, 0f)).Set("scrollSpeed", scrollSpeed);
        }

        /// <summary>The bunker (reached with the planet's camera): pipes in front sliding by the old parallax, a monitor that
        /// flickers and an alarm lamp.</summary>
        static void Bunker(SharedLevel level)
        {
            // The pipes, 40 wide and centred at 20, span 0 to 40.
            GameObject pipes = Build.Sprite("Pipes", level.Root, 20f, 3f, 40f, 1f).gameObject;
            var parallax = pipes.AddComponent<BackgroundParallax>();
            parallax.smoothing = 8f;
            parallax.backgrounds.Add(new BackgroundParallaxParametrs { background = pipes.transform, parallaxScaleX = 0.3f });
            var monitor = Build.Sprite("Monitor", level.Root, 8f, 3f, 1f, 1f).gameObject.AddComponent<EndlessToggleSprite>();
            monitor.toggleSprite = Art("MonitorOff");
            monitor.delayToggle = 0.5f;
            SpriteRenderer lamp = Build.Sprite("AlarmLamp", level.Root, 14f, 5f);
            lamp.gameObject.AddComponent<ParticleBlinking>().Set("delayTime", 2f).mainParticle = Particle("Sparks", lamp.transform, false);
        }

        /// <summary>The lava planet's smoke, scrolling by for ever.</summary>
        static void Smoke(SharedLevel level)
        {
            GameObject smoke = Build.Object("Smoke", Background(level), 0f, 5f);
            // Two 30-wide tiles at 0 and 30 cover -15 to 45 relative to the smoke.
            for (int i = 0; i < 2; i++) Build.Sprite("SmokeTile", smoke.transform, i * 30f, 0f, 30f, 4f);
            smoke.AddComponent<BackgroundScroller>().Set("scrollSpeed", 1.5f);
        }

        /// <summary>The water planet's globe on the horizon, turning as the camera goes by.</summary>
        static void Globe(SharedLevel level)
        {
            GameObject globe = Background(level).gameObject;
            var rotation = globe.AddComponent<BacgroundRotationParalax>();
            // The globe, 40 across and centred at -20, has its top at y 0 of the background.
            rotation.background = Build.Sprite("Globe", globe.transform, 0f, -20f, 40f, 40f).transform;
            rotation.smoothing = 5f;
            rotation.parallaxScaleX = 2f;
        }

        /// <summary>The stone planet's mountains (kept in height by the camera), a repairman robot and a radar dish.</summary>
        static void Mountains(SharedLevel level)
        {
            Transform root = Background(level);
            GameObject mountains = Build.Object("Mountains", root, 0f, 1f);
            Build.Sprite("MountainsTile", mountains.transform, 0f, 0f, 30f, 8f);
            var limits = root.gameObject.AddComponent<BackgroundLimits>().Set("defaultHeightCamera", 1f);
            limits.BGLayers = new[] { new BackgroundLimits.BackgroundPlatformerParams().Set("spritesParent", mountains.transform)
                .Set("minimumLimits", new Vector2(0f, -1f)).Set("maximumLimits", new Vector2(0f, 3f)) };
            SpriteRenderer robot = Build.Sprite("Repairman", level.Root, 20f, 1.5f);
            var repairman = robot.gameObject.AddComponent<BossRepairman>();
            repairman.mainRenderer = robot;
            repairman.toggleSprite = Art("RepairmanWorking");
            Build.Sprite("Radar", level.Root, 26f, 4f, 2f, 2f).gameObject.AddComponent<EndlessRotation3D>();
        }
    }
}
