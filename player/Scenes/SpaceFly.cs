// The flight levels: the campaign's SpaceFly (its stage taken from the attack object chosen on the map) and the comics'
// SpaceFlyComics. What their scene files hold, made in code: the level controller and its companions, the player's ship
// with its fire streams and rage rockets, the enemy projectile pools, the enemies and bosses, the asteroids and stones,
// the pickups, the effect pools, the HUD, the results table, and the intro whose animation events start the attack.
using System.Collections.Generic;
using System.Linq;
using Platformer;
using Platformer.UI;
using SpaceFly;
using SpaceFly.Bonuses;
using SpaceFly.Enemies;
using SpaceFly.Enemies.Asteroid;
using SpaceFly.Enemies.Bee;
using SpaceFly.Enemies.Bomber;
using SpaceFly.Enemies.Catcher;
using SpaceFly.Enemies.Cathcher;
using SpaceFly.Enemies.Kamikadze;
using SpaceFly.Enemies.Shark;
using SpaceFly.Enemies.Turret;
using SpaceFly.GameController;
using SpaceShooter;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GamePlayer
{
    /// <summary>
    /// Builds both flight levels entirely in code, one GameObject at a time; Level decides what
    /// gets built and wires the parts together, and the private helpers below each return the
    /// object or component that the controllers are given.
    /// </summary>
    public static class SpaceFlyScenes
    {
        /// <summary>
        /// Handed unchanged to whichever level controller is built, as its levelDuration.
        /// </summary>
        public const float LevelDuration = 40f;
        /// <summary>The enemies' layer: the ship's fire streams collide with it only.</summary>
        public const int EnemiesLayer = 8;
        /// <summary>The lanes of the fire stream of each fire grade (0 to 4), from the top.</summary>
        static readonly int[][] FireLanes = { new[] { 2 }, new[] { 1, 3 }, new[] { 1, 2, 3 }, new[] { 0, 1, 3, 4 }, new[] { 0, 1, 2, 3, 4 } };

        /// <summary>
        /// The campaign's entry point; Level(false) builds five bombers, the projectile pools'
        /// modifier, slow motion, bonuses and the results table.
        /// </summary>
        public static void SpaceFly() => Level(false);
        /// <summary>
        /// The comics' entry point; Level(true) builds one bomber and a lighter controller without
        /// bonuses, slow motion or a results table.
        /// </summary>
        public static void SpaceFlyComics() => Level(true);

        /// <summary>
        /// The order matters: shared services, the layer and the camera come first, then the pools
        /// the enemies use, then the HUD, which the ship needs, then the ship, which the catcher
        /// needs. The controller goes on last, once every reference it is given exists, and the
        /// intro closes the build.
        /// </summary>
        static void Level(bool comics)
        {
            Menus.Services();
            // Layer 8 gets its name here, before any enemy, asteroid or fire stream is put on it
            // or masked against it.
            EngineHost.DefineLayer(EnemiesLayer, "Enemies");
            Build.MainCamera(5f);
            // Without an EventSystem the HUD's rocket button and the touch panel would get no
            // pointer events.
            GameObject events = Build.Object("EventSystem");
            events.AddComponent<EventSystem>();
            // The level controller wakes first: the enemies read its stage as they wake.
            GameObject controller = Build.Object("GameController");

            // Effect pools with their sizes: six small and three big explosions, six purple, three
            // green and ten smoke. Only the small and big explosion pools are kept, to be handed
            // to enemies and the ship.
            var explosions = Effects<EffectsPoolManager>("Explosions", 6);
            var bigExplosions = Effects<EffectsPoolManager>("BigExplosions", 3);
            Effects<PurpleExplosionsPoolManager>("PurpleExplosions", 6);
            Effects<GreenExplosionsPoolManager>("GreenExplosions", 3);
            Effects<SmokePoolManager>("Smoke", 10);
            // Enemy projectile pools of 12 shells, 4 T-shells, 9 arrows and 10 bombs, with
            // lifetimes of 4, 4, 2 and 3. Their transforms are passed on only in the campaign
            // branch, to the modification controller.
            Transform shells = Projectiles<EnemyShellsPoolManager>("EnemyShells", "EnemyShell", Enums.ShellType.SHELL, 4f, 12);
            Transform shellsT = Projectiles<EnemyShellsTPoolManager>("EnemyShellsT", "Untagged", Enums.ShellType.SHELL_T, 4f, 4);
            Transform arrows = Projectiles<EnemyArrowsPoolManager>("EnemyArrows", "EnemyArrow", Enums.ShellType.ARROW, 2f, 9);
            Transform bombs = Projectiles<EnemyBombsPoolManager>("EnemyBombs", "EnemyBomb", Enums.ShellType.BOMB, 3f, 10);

            Hud hud = HUD();
            // The ship gets the big explosion pool, not the small one.
            SpaceShipController ship = Ship(hud, bigExplosions);
            // The rocket button is wired here, not in HUD(), because the button's controller and
            // the ship's rockets are only both in place now.
            hud.rockets.onClick.AddListener(hud.rockets.GetComponent<RageRocketsButtonController>().ActivateRockets);

            BeesPoolManager bees = Bees(explosions);
            KamikadzesPoolManager kamikadzes = Kamikadzes(explosions);
            // The first shark stops at x 7.5 and the second at x 5, so the two hold different
            // distances from the ship.
            GameObject shark = Shark("Shark", bigExplosions, 7.5f), secondShark = Shark("SecondShark", bigExplosions, 5f);
            // Range(1, n) names them Bomber1 to Bomber5 in the campaign and only Bomber1 in the
            // comics; bosses[0] is the one the comics and the modification controller use.
            GameObject[] bosses = Enumerable.Range(1, comics ? 1 : 5).Select(i => Bomber("Bomber" + i, bigExplosions)).ToArray();
            Transform turrets = Build.Object("Turrets").transform;
            // Two turrets, Turret0 and Turret1, both under one parent that the controller receives
            // as a whole.
            for (int i = 0; i < 2; i++) Turret(turrets, i, explosions);
            // The catcher is given the ship's transform as its target, so it has to be built after
            // the ship.
            GameObject catcher = Catcher(ship.transform);
            Asteroids(bigExplosions);
            Stones(explosions);

            if (comics)
            {
                // The comics controller gets the HUD's name label and progress bar, the enemies
                // and the two pools. It gets no projectile pools, no loss text and no crystal
                // label.
                controller.AddComponent<SpaceFlyComicsController>().Set("txtPlanetName", hud.planetName).Set("levelDuration", LevelDuration)
                    .Set("progressBar", hud.progress).Set("shark", shark).Set("secondShark", secondShark).Set("bomber", bosses[0])
                    .Set("turrets", turrets).Set("catcher", catcher).Set("beesPoolManager", bees).Set("kamikadzesPoolManager", kamikadzes);
            }
            else
            {
                // Its fields are assigned directly; the projectile pools go in through Set, after
                // the shark, the first bomber and the two enemy pools.
                var modification = controller.AddComponent<EnemiesModificationController>();
                modification.shark = shark.GetComponent<SharkController>();
                modification.bomber = bosses[0].GetComponent<BomberController>();
                modification.beesPool = bees.transform;
                modification.kamikadzesPool = kamikadzes.transform;
                modification.Set("enemyShellsPool", shells).Set("enemyShellsTPool", shellsT).Set("enemyArrowsPool", arrows).Set("enemyBombsPool", bombs);
                // An 18 by 10 sprite at the origin, made fully transparent so it shows nothing
                // until slow motion changes its colour.
                SpriteRenderer fade = Build.Sprite("Fade", null, 0f, 0f, 18f, 10f);
                fade.color = Color.clear;
                controller.AddComponent<SlowMotionController>().Set("fadeSlowMotion", fade)
                    .Set("shipHealthIndicatorText", hud.healthText.gameObject).Set("lowHealthImage", hud.lowHealth);
                // Bonuses() builds the pickups' parent and its children before the spawn
                // controller receives them.
                controller.AddComponent<BonusesSpawnController>().Set("bonusesParent", Bonuses());
                // The campaign controller takes part of its setup as plain fields and the rest
                // through Set. It is the one that gets all five bosses, the crystal label and the
                // defeat clip.
                var fly = controller.AddComponent<SpaceFlyController>();
                fly.partsExplosionPM = bigExplosions;
                fly.loseText = hud.loseText;
                fly.txtPlanetName = hud.planetName;
                fly.levelDuration = LevelDuration;
                fly.Set("shark", shark).Set("secondShark", secondShark).Set("bosses", bosses).Set("turrets", turrets).Set("catcher", catcher)
                    .Set("beesPoolManager", bees).Set("kamikadzesPoolManager", kamikadzes).Set("progressBar", hud.progress)
                    .Set("crystalsLabelText", hud.crystals).Set("defeatSound", Clip("defeat"));
                // The results table object only holds the canvas prefab that ResultsTable()
                // builds; it does not build the canvas itself.
                Build.Object("TableOfResults").AddComponent<TableOfResults>().Set("tableOfResultsCanvasPrefab", ResultsTable());
            }
            // The intro is built last because it points at the finished ship, its attack behaviour
            // and the HUD's health bar.
            Intro(ship, hud);
        }

        // ---- the player's ship ----

        /// <summary>The ship, steered by the touch panel, with its fire streams (by grade), the double-fire stream, the
        /// shield and the rage rockets that fly from the rocket spawn.</summary>
        static SpaceShipController Ship(Hud hud, EffectsPoolManager explosions)
        {
            // Placed at x -6 on the left, facing the enemies that come in from the right.
            GameObject ship = Build.Object("SpaceShip", null, -6f, 0f);
            // Tagged "Station" rather than with an enemy tag, so the enemies' projectiles and
            // triggers can tell the player's ship apart.
            ship.tag = "Station";
            // A kinematic body is moved by script, not by physics, yet it still lets the trigger
            // colliders of shells and pickups report contacts with the ship.
            ship.AddComponent<Rigidbody2D>().isKinematic = true;
            // The collider is the same 1.2 by 0.6 as the model sprite below.
            ship.AddComponent<BoxCollider2D>().size = new Vector2(1.2f, 0.6f);
            var audio = ship.AddComponent<AudioSource>();
            // The firing sound loops while it plays; nothing here starts it.
            audio.clip = Resources.Load<AudioClip>("Sounds/vistrel_osnovnogo_korablya");
            audio.loop = true;
            GameObject model = Build.Sprite("Model", ship.transform, 0f, 0f, 1.2f, 0.6f).gameObject;
            // Set returns the rotator, so its model can be assigned at the end of the same
            // statement; the tilt of 20 is larger than the enemies' 15.
            ship.AddComponent<Parent3dModelRotator>().Set("enemyShipType", Enums.EnemyShipType.SPACE_SHIP).Set("tilt", 20f).model = model;
            var wings = model.AddComponent<Animation>();
            wings.clip = Build.Clip("Wings", 1f);

            // Select's second argument is the index, so each grade g gets FireStream0 to
            // FireStream4 with FireLanes[g], all at 6 particles per lane. Grade 3, for example,
            // fires on lanes 0, 1, 3 and 4, leaving the middle empty.
            GameObject[] streams = FireLanes.Select((lanes, grade) => FireStream("FireStream" + grade, ship.transform, lanes, 6f)).ToArray();
            GameObject shield = Build.Object("Shield", ship.transform);
            // Tagged "Saver", with a trigger circle of radius 1 around the ship; it starts
            // inactive and is switched on when the shield is given.
            shield.tag = "Saver";
            shield.AddComponent<CircleCollider2D>().radius = 1f;
            shield.GetComponent<CircleCollider2D>().isTrigger = true;
            shield.SetActive(false);
            Transform rocketSpawn = Build.Object("RocketSpawn", ship.transform).transform;
            // The rockets hang under a root object of their own rather than under the ship, so
            // they do not follow the ship's movement once launched.
            Transform rockets = Build.Object("RageRockets").transform;
            // Ten rockets, each with a trigger box and an inactive Fire child, launched in a wave
            // from the spawn point, offset by 1 and 1.5.
            for (int i = 0; i < 10; i++)
            {
                GameObject rocket = Build.Object("RageRocket" + i, rockets);
                rocket.AddComponent<Rigidbody2D>().isKinematic = true;
                rocket.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.2f);
                rocket.GetComponent<BoxCollider2D>().isTrigger = true;
                Build.Object("Fire", rocket.transform).SetActive(false);
                rocket.AddComponent<RageRocketController>().Set("rocketsAttackType", Enums.RocketsAttackType.WAVE).Set("spawn", rocketSpawn)
                    .Set("xOffset", 1f).Set("yOffset", 1.5f);
            }
            // The muzzle flash sits at local x 0.7, the same point the fire streams start from.
            GameObject flash = Build.Object("Flash", ship.transform, 0.7f, 0f);
            // The power-up stream fires on all five lanes at 12 particles per lane, twice the
            // normal rate.
            ship.AddComponent<SpaceShipAttackBehaviour>().Set("fireStreams", streams)
                .Set("fireStreamPowerUp", FireStream("FireStreamPowerUp", ship.transform, FireLanes[4], 12f))
                .Set("doubleFireEffect", Particles("DoubleFireEffect", ship.transform)).Set("rageRockets", rockets)
                .Set("wingsAnimation", wings).Set("flash", flash);

            GameObject backgroundCamera = Build.Object("BackgroundCamera", null, 0f, 0f);
            // The background camera is limited to y between -8 and 8; the ship controller receives
            // it as its camera control.
            var perspective = backgroundCamera.AddComponent<BgPerspectiveController>().Set("limitsY", new ConstraintCoord(-8f, 8f));
            var controller = ship.AddComponent<SpaceShipController>();
            controller.enabled = false;   // the intro's end switches it on
            // Offsets of 8 by 4.5 and a maximum health of 20 go to the controller, with the HUD's
            // touch panel, health bar, health text and damage frame. Set returns the controller,
            // which is what the method returns.
            return controller.Set("thisButtonsPanelTouchEventTrigger", hud.touchPanel).Set("cameraControll", perspective)
                .Set("cureEffect", Particles("CureEffect", ship.transform)).Set("shield", shield).Set("healthBar", hud.healthBar)
                .Set("shipHealthIndicatorText", hud.healthText).Set("screanSmoothUI", hud.frames).Set("explosions", explosions)
                .Set("offsets", new Vector2(8f, 4.5f)).Set("maxHealth", 20f)
                .Set("joySounds", new[] { Clip("joy_1"), Clip("joy_2") }).Set("sadnessSounds", new[] { Clip("sadness_1"), Clip("sadness_2") });
        }

        /// <summary>A fire stream: a particle system per lane that shoots to the right and hits the enemies' layer.</summary>
        static GameObject FireStream(string name, Transform ship, int[] lanes, float rate)
        {
            // The stream sits 0.7 in front of the ship's centre, where the flash is.
            GameObject stream = Build.Object(name, ship, 0.7f, 0f);
            stream.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);   // the particles' axis (z) to the right
            foreach (int lane in lanes)
            {
                // Lanes lie 0.2 apart around the ship's centre line: lane 0 at y 0.4, lane 2 at 0
                // and lane 4 at -0.4.
                var particles = Build.Object("Lane" + lane, stream.transform, 0f, 0.4f - 0.2f * lane).AddComponent<ParticleSystem>();
                // At speed 14 for 1.4, a particle can cover about 19.6 units, enough to cross the
                // whole screen from the ship's position.
                particles.startSpeed = 14f;
                particles.startLifetime = 1.4f;
                particles.emissionRate = rate;
                ParticleSystem.CollisionModule collision = particles.collision;
                collision.enabled = true;
                collision.sendCollisionMessages = true;
                // The mask 1 << 8 (256) holds only the enemies' layer, so the particles pass
                // through anything else.
                collision.collidesWith = 1 << EnemiesLayer;
                // Collision messages go to scripts on the particle system's own object, so each
                // lane gets its own ShellController to receive the hits.
                particles.gameObject.AddComponent<ShellController>();
            }
            // Every stream starts switched off; the attack behaviour decides which one runs.
            stream.SetActive(false);
            return stream;
        }

        // ---- enemies ----

        /// <summary>An enemy ship: tagged and layered as the game looks for it, a trigger collider, a model, a shield.</summary>
        static GameObject Enemy(string name, Transform parent, float x, float size, out GameObject model, out GameObject shield)
        {
            // The enemy is placed at y 0 and at the given x, under the given parent.
            GameObject enemy = Build.Object(name, parent, x, 0f);
            enemy.tag = "EnemyShip";
            enemy.layer = EnemiesLayer;
            // The trigger circle's diameter equals size, the width of the model sprite, whose
            // height is size × 0.6.
            enemy.AddComponent<CircleCollider2D>().radius = size / 2f;
            enemy.GetComponent<CircleCollider2D>().isTrigger = true;
            model = Build.Sprite("Model", enemy.transform, 0f, 0f, size, size * 0.6f).gameObject;
            // An empty Shield child, handed back through the out parameter for the caller's wreck
            // behaviour.
            shield = Build.Object("Shield", enemy.transform);
            return enemy;
        }

        static BeesPoolManager Bees(EffectsPoolManager explosions)
        {
            GameObject pool = Build.Object("Bees");
            // Eight bees, all built inactive-free at x 0 under the pool, with a shell spawn 0.5 in
            // front of each.
            for (int i = 0; i < 8; i++)   // one chunk: the pool marks its last child as the chunk's last bee
            {
                GameObject bee = Enemy("Bee" + i, pool.transform, 0f, 0.8f, out GameObject model, out GameObject shield);
                bee.AddComponent<Parent3dModelRotator>().Set("enemyShipType", Enums.EnemyShipType.SPACE_SHIP).Set("tilt", 15f).model = model;
                bee.AddComponent<BeeAttackBehaviour>().Set("shellSpawn", Build.Object("ShellSpawn", bee.transform, -0.5f, 0f).transform);
                bee.AddComponent<BeeWreckBehaviour>().shield = shield;
                bee.AddComponent<BeeController>().flame = Particles("Flame", bee.transform);
            }
            // Six paths across the screen from right to left, each weaving about its own height.
            GameObject paths = Build.Object("BeePaths");
            for (int i = 0; i < 6; i++)
            {
                // The heights run 3.5, 2.1, 0.7, -0.7, -2.1 and -3.5, and s changes sign on each
                // path, so neighbouring bees weave in opposite directions.
                float y = 3.5f - 1.4f * i, s = i % 2 == 0 ? 1.2f : -1.2f;
                // Path 0, for example, goes (11, 3.5), (5, 4.7), (0, 2.3), (-5, 4.7), (-11, 3.5):
                // it starts and ends at its own height.
                Path(paths.transform, "Path" + i, (11f, y), (5f, y + s), (0f, y - s), (-5f, y + s), (-11f, y));
            }
            // The pool receives the parent of the six paths, not the paths themselves.
            return pool.AddComponent<BeesPoolManager>().Set("pathes", paths).Set("explosionsPM", explosions);
        }

        static KamikadzesPoolManager Kamikadzes(EffectsPoolManager explosions)
        {
            GameObject pool = Build.Object("Kamikadzes");
            // Twelve ships; with six to a chunk, that makes two chunks.
            for (int i = 0; i < 12; i++)
            {
                GameObject kamikadze = Enemy("Kamikadze" + i, pool.transform, 0f, 0.7f, out GameObject model, out GameObject shield);
                kamikadze.AddComponent<Parent3dModelRotator>().Set("enemyShipType", Enums.EnemyShipType.SPACE_SHIP).Set("tilt", 15f).model = model;
                kamikadze.AddComponent<KamikadzeAttackBehaviour>();
                kamikadze.AddComponent<KamikadzeWreckBehaviour>().shield = shield;
                kamikadze.AddComponent<KamikadzeController>().flame = Particles("Flame", kamikadze.transform);
            }
            // Twelve pairs of paths that dive through the ship's side of the screen; the ships of a chunk take them in turn.
            GameObject paths = Build.Object("KamikadzePaths");
            for (int g = 0; g < 12; g++)
            {
                Transform pair = Build.Object("Paths" + g, paths.transform).transform;
                // y0 cycles through 4, 2.4, 0.8, -0.8, -2.4 and -4, so groups g and g+6 start
                // alike; turn is -1 for the first six and +1 for the rest, which flips where their
                // paths end.
                float y0 = 4f - 1.6f * (g % 6), turn = g < 6 ? -1f : 1f;
                for (int k = 0; k < 2; k++)
                {
                    float y = y0 + (k == 0 ? 0.6f : -0.6f);
                    // With g 0 and k 0, y is 4.6 and the path is (11, 4.6), (4, 2.76), (-3,
                    // -1.84), (-11, -4.6), which crosses to the other side. With g 6 the turn is
                    // +1, so it ends at (-11, 4.6) on its own side.
                    Path(pair, "Path" + k, (11f, y), (4f, y * 0.6f), (-3f, turn * y * 0.4f), (-11f, turn * y));
                }
            }
            // Each chunk holds six ships, and 0.35 goes to the pool as its delay step.
            return pool.AddComponent<KamikadzesPoolManager>().Set("pathes", paths).Set("numberOfKamikadzesInChunk", 6)
                .Set("delayDelta", 0.35f).Set("explosionsPM", explosions);
        }

        static void Path(Transform parent, string name, params (float x, float y)[] points)
        {
            // The points become children Point0, Point1 and so on, in the order given, so their
            // order among the children is the order of the path.
            Transform path = Build.Object(name, parent).transform;
            for (int i = 0; i < points.Length; i++) Build.Object("Point" + i, path, points[i].x, points[i].y);
        }

        /// <summary>A shark: active at load (it switches itself off as it wakes); it comes in to its x and shoots arrows.</summary>
        static GameObject Shark(string name, EffectsPoolManager explosions, float targetX)
        {
            // It starts at x 12, off the right edge, and comes in from there to targetX.
            GameObject shark = Enemy(name, null, 12f, 1.6f, out GameObject model, out GameObject shield);
            shark.AddComponent<Rigidbody2D>().isKinematic = true;
            // Arrows leave from 0.9 in front of the nose, just beyond the collider's radius of
            // 0.8.
            shark.AddComponent<SharkAttackBehaviour>().Set("arrowSpawn", Build.Object("ArrowSpawn", shark.transform, -0.9f, 0f).transform)
                .Set("flash", Particles("Flash", shark.transform)).Set("targetPosX", targetX);
            shark.AddComponent<SharkWreckBehaviour>().Set("explosionsBigPM", explosions).shield = shield;
            // A rotator of the SHARK type with a tilt of 300, far above the 15 to 20 of the other
            // ships.
            shark.AddComponent<Parent3dModelRotator>().Set("enemyShipType", Enums.EnemyShipType.SHARK).Set("tilt", 300f).model = model;
            shark.AddComponent<SharkController>().flame = Particles("Flame", shark.transform);
            return shark;
        }

        /// <summary>A bomber boss with its attack sound's source: active at load (it switches itself off at its start); its parts fly
        /// apart when it dies.</summary>
        static GameObject Bomber(string name, EffectsPoolManager explosions)
        {
            // Built by hand rather than with Enemy(), because it needs a polygon hull, breakable
            // parts and several models.
            GameObject bomber = Build.Object(name, null, 11f, 0f);
            bomber.tag = "EnemyShip";
            bomber.layer = EnemiesLayer;
            bomber.AddComponent<Rigidbody2D>().isKinematic = true;
            bomber.AddComponent<AudioSource>();
            var hull = bomber.AddComponent<PolygonCollider2D>();
            // A rectangle 3 wide and 1.6 high, the same size as the model sprite.
            hull.points = new[] { new Vector2(-1.5f, -0.8f), new Vector2(1.5f, -0.8f), new Vector2(1.5f, 0.8f), new Vector2(-1.5f, 0.8f) };
            hull.isTrigger = true;
            Transform model = Build.Sprite("Model", bomber.transform, 0f, 0f, 3f, 1.6f).transform;
            var parts = new List<GameObject>();
            for (int i = 0; i < 3; i++)
            {
                // Three 1 by 1 parts at local x -1, 0 and 1 under the model. Their bodies are
                // dynamic with no gravity, so they drift when pushed rather than fall.
                GameObject part = Build.Sprite("Part" + i, model, -1f + i, 0f, 1f, 1f).gameObject;
                part.AddComponent<Rigidbody2D>().gravityScale = 0f;
                Particles("Smoke", part.transform);
                parts.Add(part);
            }
            GameObject blast = Build.Object("Explosion", bomber.transform);
            // Bombs drop from x -1.6, just past the hull's left edge at -1.5.
            bomber.AddComponent<BomberAttackBehaviour>().Set("bombSpawn", Build.Object("BombSpawn", bomber.transform, -1.6f, 0f).transform)
                .Set("flash", Particles("Flash", bomber.transform)).Set("targetOffsetX", 5f);
            GameObject shield = Build.Object("Shield", bomber.transform);
            bomber.AddComponent<BomberWreckBehaviour>().Set("explosionsBigPM", explosions).shield = shield;
            // The explode component gets the parts, the blast object and its particles.
            var explode = bomber.AddComponent<ExplodeSheep>();
            explode.objShipParts = parts;
            explode.objExplode = blast;
            explode.pExplode = Particles("Blast", blast.transform);
            var controller = bomber.AddComponent<BomberController>();
            // One flame, a single model and scales of 2 (big) and 1 (normal) for the controller.
            controller.flames = new[] { Particles("Flame", bomber.transform) };
            controller.bigScale = 2f;
            controller.normalScale = 1f;
            controller.rotationX = 4f;
            controller.Set("models", new[] { model });
            return bomber;
        }

        static void Turret(Transform turrets, int index, EffectsPoolManager explosions)
        {
            // Turrets start at x 10, at the right of the screen.
            GameObject turret = Enemy("Turret" + index, turrets, 10f, 0.8f, out GameObject model, out GameObject shield);
            turret.AddComponent<TurretAttackBehaviour>().Set("flash", Particles("Flash", turret.transform));
            turret.AddComponent<TurretWreckBehaviour>().Set("explosionsPM", explosions).shield = shield;
            // The only enemy given the SWIRLING rotator type, and it keeps the rotator's default
            // tilt.
            turret.AddComponent<Parent3dModelRotator>().Set("enemyShipType", Enums.EnemyShipType.SWIRLING).model = model;
            turret.AddComponent<TurretController>();
        }

        /// <summary>The catcher: two plates with lightning between them that close on the ship.</summary>
        static GameObject Catcher(Transform ship)
        {
            GameObject catcher = Build.Object("Catcher", null, 10f, 0f);
            catcher.tag = "EnemyShip";
            catcher.layer = EnemiesLayer;
            // The trigger is only 0.5 in radius, so only the core is hit; the plates at ±1.5 have
            // no collider.
            catcher.AddComponent<CircleCollider2D>().radius = 0.5f;   // its core, between the plates
            catcher.GetComponent<CircleCollider2D>().isTrigger = true;
            Transform upper = Build.Sprite("UpperPart", catcher.transform, 0f, 1.5f, 0.6f, 0.4f).transform;
            Transform lower = Build.Sprite("LowerPart", catcher.transform, 0f, -1.5f, 0.6f, 0.4f).transform;
            // RightPart and LeftPart are empty objects placed at y 1.5 and -1.5, the same heights
            // as the upper and lower plates.
            Transform right = Build.Object("RightPart", catcher.transform, 0f, 1.5f).transform;
            Transform left = Build.Object("LeftPart", catcher.transform, 0f, -1.5f).transform;
            GameObject lighting = Build.Object("Lighting", catcher.transform);
            // The catcher's wreck behaviour receives this bolt as its only lightning.
            var bolt = lighting.AddComponent<LightningBoltScript>();
            // The same four transforms go to both the attack behaviour and the controller, so both
            // move the same objects.
            catcher.AddComponent<CatcherAttackBehaviour>().Set("target", ship).Set("_upperPartTransform", upper).Set("_lowerPartTransform", lower)
                .Set("_rightPartTransform", right).Set("_leftPartTransform", left);
            catcher.AddComponent<CatcherWreckBehaviour>().Set("lighting", lighting).lightnings = new[] { bolt };
            var controller = catcher.AddComponent<CatcherController>();
            controller.upperPart = upper;
            controller.lowerPart = lower;
            controller.rightPart = right;
            controller.leftPart = left;
            return catcher;
        }

        // ---- asteroids, stones, pickups ----

        /// <summary>The asteroid pool and its spawn point, which goes up and down the right edge between its borders.</summary>
        static void Asteroids(EffectsPoolManager explosions)
        {
            // The spawn point starts at the right edge, x 11, and moves between the top and bottom
            // borders set below.
            GameObject spawn = Build.Object("AsteroidSpawnPoint", null, 11f, 0f);
            spawn.AddComponent<Rigidbody2D>().isKinematic = true;
            GameObject pool = Build.Object("Asteroids");
            // Six asteroids, each with a trigger circle of radius 0.6, the same size as its 1.2
            // sprite.
            for (int i = 0; i < 6; i++)
            {
                GameObject asteroid = Build.Sprite("Asteroid" + i, pool.transform, 0f, 0f, 1.2f, 1.2f).gameObject;
                asteroid.tag = "EnemyShip";
                asteroid.layer = EnemiesLayer;
                asteroid.AddComponent<Rigidbody2D>().isKinematic = true;
                asteroid.AddComponent<CircleCollider2D>().radius = 0.6f;
                asteroid.GetComponent<CircleCollider2D>().isTrigger = true;
                var parts = new List<GameObject>();
                for (int p = 0; p < 3; p++)
                {
                    // Three 0.4 parts at local x -0.3, 0 and 0.3, each with a dust effect and a
                    // body with no gravity, for the asteroid to scatter.
                    GameObject part = Build.Sprite("Part" + p, asteroid.transform, -0.3f + 0.3f * p, 0f, 0.4f, 0.4f).gameObject;
                    part.AddComponent<Rigidbody2D>().gravityScale = 0f;
                    Particles("Dust", part.transform);
                    parts.Add(part);
                }
                var main = asteroid.AddComponent<AsteroidMain>();
                main.objParts = parts;
                main.bigExplosions = explosions;
            }
            var asteroids = pool.AddComponent<AsteroidPool>();
            // The borders are at y 4 and -4 on x 11, with the left border at x -11; the spawn
            // point moves at speed 1.5 and the generation speed is 3.
            asteroids.objAsterSpawPoint = spawn;
            asteroids.objBorderTopPoint = Build.Object("AsteroidBorderTop", null, 11f, 4f);
            asteroids.objBorderDownPoint = Build.Object("AsteroidBorderDown", null, 11f, -4f);
            asteroids.objBorderLeftPoint = Build.Object("AsteroidBorderLeft", null, -11f, 0f);
            asteroids.speedSpawnPoint = 1.5f;
            asteroids.speedGeneration = 3;
        }

        /// <summary>The stones, small, medium and large, that fly across the screen when their pool sends them.</summary>
        static void Stones(EffectsPoolManager explosions)
        {
            GameObject pool = Build.Object("Stones");
            // Each tuple pairs a size label with the sprite's scale; the collider's radius is half
            // that scale, so it matches the sprite.
            foreach (var (size, scale) in new[] { ("S", 0.6f), ("M", 0.9f), ("L", 1.3f) })
            {
                SpriteRenderer renderer = Build.Sprite("Stone" + size, pool.transform, 0f, 0f, scale, scale);
                GameObject stone = renderer.gameObject;
                stone.AddComponent<Rigidbody2D>().isKinematic = true;
                stone.AddComponent<CircleCollider2D>().radius = scale / 2f;
                stone.GetComponent<CircleCollider2D>().isTrigger = true;
                Particles("Crumbs", stone.transform);
                // The list holds only the renderer's own sprite; the small stone's controller gets
                // no list at all.
                var sprites = new List<Sprite> { renderer.sprite };
                if (size == "S") stone.AddComponent<EnemyStoneSController>();
                else if (size == "M") stone.AddComponent<EnemyStoneMController>().Set("EnemyStoneMSprites", sprites);
                else stone.AddComponent<EnemyStoneLController>().Set("EnemyStoneLSprites", sprites);
                // Every stone starts inactive, waiting for the pool.
                stone.SetActive(false);
            }
            pool.AddComponent<EnemyAsteroidsPoolManager>().Set("explosionsPM", explosions);
        }

        /// <summary>The pickups that enemies drop: one of each bonus and some crystals (more are cloned when all are out).</summary>
        static Transform Bonuses()
        {
            Transform bonuses = Build.Object("Bonuses").transform;
            // One pickup for each of the three bonus types; each moves at speed 2 and switches off
            // at x -10, off the left edge.
            foreach (var type in new[] { Enums.FlyBonusType.FIRST_AID_KIT, Enums.FlyBonusType.DOUBLE_FIRE, Enums.FlyBonusType.SHIELD })
                Pickup(bonuses, type.ToString()).AddComponent<FlyBonusController>().Set("flyBonusType", type).Set("movementSpeed", 2f)
                    .Set("deactivationPositionX", -10f);
            // Three crystals, built with the same trigger pickup as the bonuses.
            for (int i = 0; i < 3; i++) Pickup(bonuses, "Crystal" + i).AddComponent<CrystalController>();
            return bonuses;
        }

        static GameObject Pickup(Transform parent, string name)
        {
            // A trigger circle of radius 0.3 matches the 0.6 sprite.
            GameObject pickup = Build.Sprite(name, parent, 0f, 0f, 0.6f, 0.6f).gameObject;
            pickup.AddComponent<Rigidbody2D>().isKinematic = true;
            pickup.AddComponent<CircleCollider2D>().radius = 0.3f;
            pickup.GetComponent<CircleCollider2D>().isTrigger = true;
            return pickup;
        }

        // ---- pools of projectiles and effects ----

        /// <summary>A pool of enemy projectiles of one kind: inactive sprites with a trigger collider (bombs with a trail).</summary>
        static Transform Projectiles<T>(string name, string tag, Enums.ShellType type, float lifetime, int count) where T : Component
        {
            GameObject pool = Build.Object(name);
            for (int i = 0; i < count; i++)
            {
                // Shells are named after their pool and index, such as EnemyArrows3, and each is a
                // 0.3 by 0.15 sprite with a box of the same size.
                GameObject shell = Build.Sprite(name + i, pool.transform, 0f, 0f, 0.3f, 0.15f).gameObject;
                // SHELL_T shells are given the "Untagged" tag, while the other kinds get their own
                // tags.
                shell.tag = tag;
                shell.AddComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.15f);
                shell.GetComponent<BoxCollider2D>().isTrigger = true;
                // Only bombs get a kinematic body and a trail effect.
                if (type == Enums.ShellType.BOMB)
                {
                    shell.AddComponent<Rigidbody2D>().isKinematic = true;
                    Particles("Trail", shell.transform);
                }
                shell.AddComponent<EnemyShellController>().Set("shellType", type).Set("lifetime", lifetime);
                shell.SetActive(false);
            }
            // The pool component goes on after all its children exist. AddComponent wakes it at
            // once on an active object, so it already finds the full set.
            pool.AddComponent<T>();
            return pool.transform;
        }

        /// <summary>A pool of effects: inactive particle systems.</summary>
        static T Effects<T>(string name, int count) where T : Component
        {
            GameObject pool = Build.Object(name);
            for (int i = 0; i < count; i++)
            {
                // Effects are named after their pool and index; each one plays once for a duration
                // of 1 and starts inactive.
                ParticleSystem effect = Particles(name + i, pool.transform);
                effect.loop = false;
                effect.duration = 1f;
                effect.gameObject.SetActive(false);
            }
            return pool.AddComponent<T>();
        }

        static ParticleSystem Particles(string name, Transform parent)
        {
            var particles = Build.Object(name, parent).AddComponent<ParticleSystem>();
            // With playOnAwake off, activating the object does not start the effect; a script has
            // to call for it.
            particles.playOnAwake = false;
            return particles;
        }

        /// <summary>
        /// A mono clip one second long (44100 samples at 44100 Hz), with no sample data written by
        /// this code.
        /// </summary>
        static AudioClip Clip(string name) => AudioClip.Create(name, 44100, 1, 44100, false);

        // ---- the HUD, the results table, the intro ----

        class Hud
        {
            /// <summary>
            /// A plain holder that carries the HUD's parts from HUD() to Ship, Level and Intro.
            /// </summary>
            public GameObject health, loseText;
            public ButtonsPanelTouchEventTrigger touchPanel;
            public Button rockets;
            public Slider progress;
            public Text crystals, planetName, healthText;
            public PlayerHealthBar healthBar;
            public ScreanSmoothUI frames;
            public Image lowHealth;
        }

        static Hud HUD()
        {
            var hud = new Hud();
            Transform canvas = Build.Canvas("HUD").transform;
            Transform controls = Build.Rect("Controls", canvas, 0f, 0f, Screen.width, Screen.height);
            // The panel is a transparent full-screen image; it still takes pointer events, so
            // touches anywhere reach the ship's controls.
            hud.touchPanel = Build.Image("TouchPanel", controls, 0f, 0f, Screen.width, Screen.height, Color.clear)
                .gameObject.AddComponent<ButtonsPanelTouchEventTrigger>();
            // The rocket button sits at (820, -420); its controller gets a 240 by 80 gray filler
            // and the FLIGHT game type.
            hud.rockets = Build.Button("RocketsButton", controls, 820f, -420f, null);
            hud.rockets.gameObject.AddComponent<RageRocketsButtonController>().Set("spaceGameType", Enums.SpaceGameType.FLIGHT)
                .Set("blockFiller", Build.Image("BlockFiller", hud.rockets.transform, 0f, 0f, 240f, 80f, Color.gray));
            hud.progress = Build.Rect("ProgressBar", canvas, 0f, 500f, 800f, 30f).gameObject.AddComponent<Slider>();
            hud.crystals = Build.Text("CrystalsLabel", canvas, 800f, 500f, "");
            hud.planetName = Build.Text("PlanetName", canvas, 0f, 300f, "");
            hud.health = Build.Rect("Health", canvas, -700f, 500f, 400f, 30f).gameObject;
            // The green fill is the same 400 by 30 as the bar itself.
            hud.healthBar = hud.health.AddComponent<PlayerHealthBar>()
                .Set("healthFillImage", Build.Image("Fill", hud.health.transform, 0f, 0f, 400f, 30f, Color.green));
            // The health bar starts hidden; the intro's holder receives it to show later.
            hud.health.SetActive(false);
            hud.healthText = Build.Text("HealthText", canvas, -700f, 450f, "100%");
            // The boss bar goes only to UIController on the canvas, not to any level controller.
            Slider bossBar = Build.Rect("BossHealthBar", canvas, 0f, 440f, 600f, 30f).gameObject.AddComponent<Slider>();
            canvas.gameObject.AddComponent<UIController>().Set("healthProgressBar", bossBar);
            Image damage = Build.Image("DamageFrame", canvas, 0f, 0f, Screen.width, Screen.height, Color.red);
            // Both red full-screen images are kept out of raycasts so they cannot swallow touches
            // meant for the touch panel beneath them.
            damage.raycastTarget = false;
            hud.frames = canvas.gameObject.AddComponent<ScreanSmoothUI>().Set("damageFrame", damage);
            hud.lowHealth = Build.Image("LowHealth", canvas, 0f, 0f, Screen.width, Screen.height, Color.red);
            hud.lowHealth.raycastTarget = false;
            hud.lowHealth.gameObject.SetActive(false);
            // The loss text reads "Defeat" and starts hidden; only the campaign controller
            // receives it.
            hud.loseText = Build.Text("LoseText", canvas, 0f, 0f, "Defeat").gameObject;
            hud.loseText.SetActive(false);
            return hud;
        }

        /// <summary>The results table shown on the map after the level: a canvas with the time, the kills and the crystals.</summary>
        static GameObject ResultsTable()
        {
            // The canvas is built as a prefab for TableOfResults to hold, not placed in the scene
            // directly.
            GameObject table = EngineHost.Prefab("TableOfResultsCanvas");
            var canvas = table.AddComponent<TableOfResultsCanvas>();
            canvas.Set("headText", Build.Text("Head", table.transform, 0f, 300f, "")).Set("victoryParticle", Particles("Victory", table.transform))
                .Set("victoryLightning", Particles("Lightning", table.transform));
            // Three elements keyed Time, Kills and Crystal, each with an icon at x -150 and an
            // amount text at x 50.
            foreach (string key in new[] { "Time", "Kills", "Crystal" })
            {
                GameObject element = Build.Rect(key, table.transform, 0f, 0f, 400f, 80f).gameObject;
                // Set returns the element component, so keyName is assigned at the end of the same
                // statement.
                element.AddComponent<TableOfResultsElement>().Set("icon", Build.Image("Icon", element.transform, -150f, 0f, 80f, 80f, Color.white))
                    .Set("textAmount", Build.Text("Amount", element.transform, 50f, 0f, "")).keyName = key;
            }
            return table;
        }

        /// <summary>
        /// The intro: a corvette brings the ship in while the level's name is typed, then the ship takes over. The animation
        /// is long on the first flight (and in the comics), short afterwards; its events type the name and start the
        /// movement, which starts the attack.
        /// </summary>
        static void Intro(SpaceShipController ship, Hud hud)
        {
            GameObject intro = Build.Object("Intro");
            var animator = intro.AddComponent<Animator>();
            // Both clips end on StartMovement: the long one is 6 long, with the name typed at 1.5,
            // and the short one is 3 long, with the name typed at 0.5.
            animator.runtimeAnimatorController = new RuntimeAnimatorController(Build.Clip("Idle", 1f),
                Build.Clip("long_Animation", 6f, (1.5f, "StartAnimText", null), (6f, "StartMovement", null)),
                Build.Clip("short_Animation", 3f, (0.5f, "StartAnimText", null), (3f, "StartMovement", null)));
            var holder = intro.AddComponent<StartAnimHodler>();
            // An empty array rather than null, so the holder has nothing extra to handle.
            holder.itemsToManipulate = new GameObject[0];
            holder.corvete = Build.Sprite("Corvete", intro.transform, -3f, 0f, 4f, 1.5f).gameObject;
            holder.secondaryCamera = Build.Object("IntroCamera", intro.transform);
            holder.secondaryCamera.AddComponent<Camera>();
            // The holder gets the ship, whose controller was left off in Ship(), and its attack
            // behaviour.
            holder.spaceShip = ship.gameObject;
            holder.spaceShipAttack = ship.GetComponent<SpaceShipAttackBehaviour>();
            holder.animator = animator;
            // This is the health bar HUD() left hidden.
            holder.health = hud.health;
        }
    }
}
