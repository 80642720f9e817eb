// The station-defence level (SpaceShooter): what its scene file holds, made in code. The station sits at the centre of
// the screen; asteroids come from the screen's corners and edges toward it, mockingbirds cross on their paths, and the
// finger aims the turret.
using SpaceFly;
using SpaceFly.Bonuses;
using SpaceFly.Enemies;
using SpaceShooter;
using SpaceShooter.GameController;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GamePlayer
{
    /// <summary>
    /// Builds the station-defence scene in code from a single entry point, SpaceShooter; every
    /// other method here is a helper that it calls, either directly or through another helper.
    /// </summary>
    public static class SpaceShooterLevel
    {
        /// <summary>
        /// Pools are built before their users: the explosions pool goes to the rockets,
        /// mockingbirds, asteroids and level controller, the shield made by Station goes to the
        /// bonuses, and the bonuses and enemy rockets go to every asteroid pool. The canvas is
        /// created before the level controller and HUD, which place their bars and labels on it.
        /// </summary>
        public static void SpaceShooter()
        {
            Menus.Services();
            // The results table is created only when no instance exists yet, so entering this
            // scene again does not make a second one.
            if (!TableOfResults.Instance) SpaceMapScene.ResultsTable();
            Build.MainCamera(5f);
            GameObject eventSystem = Build.Object("EventSystem");
            eventSystem.AddComponent<EventSystem>();

            var explosions = Effects("Explosions", 2f);
            GameObject[] planets = Backgrounds();
            ShieldController shield;
            StationHandler station = Station(out shield);
            var bonuses = Bonuses(shield);
            var rockets = Build.Object("EnemyRockets").AddComponent<EnemyRocketsPoolManager>().Set("ExplosionsPM", explosions);
            // Three inactive enemy rockets of radius 0.3 are built as children of the rockets pool
            // object.
            for (int i = 0; i < 3; i++) Body("EnemyRocket", rockets.transform, 0.3f, "Untagged", false).AddComponent<EnemyRocketController>();
            Mockingbirds(explosions);

            GameObject level = Build.Object("LevelController");
            // Each asteroid size gets its own pool of three, with radii 0.4, 0.6 and 0.9, and all
            // three pools share the same bonuses, enemy rockets and explosions.
            level.AddComponent<AsteroidsSpawner>()
                .Set("asteroidsSmallPM", Asteroids("AsteroidsSmall", 0.4f, bonuses, rockets, explosions))
                .Set("asteroidsMediumPM", Asteroids("AsteroidsMedium", 0.6f, bonuses, rockets, explosions))
                .Set("asteroidsLargePM", Asteroids("AsteroidsLarge", 0.9f, bonuses, rockets, explosions));
            Transform canvas = Build.Canvas("Canvas").transform;
            var progress = Build.Rect("ProgressBar", canvas, 0f, 500f, 800f, 30f).gameObject.AddComponent<Slider>();
            // The crystals label starts at 0, and the defeat clip is 44100 samples at 44100 Hz,
            // one second long. The chain ends by assigning explosions directly on the returned
            // controller.
            level.AddComponent<SpaceShooterLevelController>().Set("crystalsNumberLabel", Build.Text("Crystals", canvas, 800f, 500f, "0"))
                .Set("progressBar", progress).Set("EventSystem", eventSystem.GetComponent<EventSystem>()).Set("planets", planets)
                .Set("defeatSound", AudioClip.Create("defeat", 44100, 1, 44100, false)).explosions = explosions;
            Hud(canvas, station);
        }

        /// <summary>The station: body and turret that turn to the finger, the shield, the rage rockets and the laser shells.</summary>
        static StationHandler Station(out ShieldController shield)
        {
            GameObject go = Build.Object("Station");
            go.tag = "Station";
            Trigger(go, 1.2f);
            var animation = go.AddComponent<Animation>();
            animation.clip = Build.Clip("station_idle2", 2f);
            // The animation holds two clips: station_idle2 at 2 seconds, which is also the default
            // clip, and a looping 3 second station_idle.
            animation.clips = new[] { animation.clip, new AnimationClip { name = "station_idle", length = 3f, isLooping = true } };
            GameObject body = Build.Object("StationBody", go.transform);
            Transform turret = Build.Sprite("Turret", go.transform, 0f, 0f, 0.6f, 1.6f).transform;
            // The laser spawn point is a child of the turret, one unit along its local y, so it
            // turns with the turret; the shells and the muzzle flash start there.
            Transform muzzle = Build.Object("LaserSpawn", turret, 0f, 1f).transform;

            // The 4 by 4 shield sprite gets a trigger of radius 2, matching its half width, and is
            // built inactive, so the station starts without a shield.
            shield = Build.Sprite("Shield", go.transform, 0f, 0f, 4f, 4f).gameObject.AddComponent<ShieldController>()
                .Set("ShieldLifetime", 10f).Set("ExtraHealth", 3);
            shield.gameObject.tag = "Saver";
            Trigger(shield.gameObject, 2f);
            shield.gameObject.SetActive(false);

            var lasers = Build.Object("LaserShells").AddComponent<LaserShellsPoolManager>();
            // Ten laser shells of radius 0.1 are built active, tagged LaserShell and parented to
            // their pool; the four laser destroy effects below are built inactive.
            for (int i = 0; i < 10; i++) Body("LaserShell", lasers.transform, 0.1f, "LaserShell", true).AddComponent<LaserShellController>();
            var hits = Build.Object("LaserDestroyEffects").AddComponent<LaserDestroyEffectPoolManager>();
            for (int i = 0; i < 4; i++) Effect("LaserDestroyEffect", hits.transform);

            // The rage rockets put themselves away as they wake, so they are active in the scene.
            GameObject ring = Build.Object("RageRockets", go.transform);
            for (int i = 0; i < 8; i++)
                Body("RageRocket" + (i + 1), ring.transform, 0.3f, "Untagged", true).AddComponent<RageRocketController>()
                    .Set("rocketsAttackType", Enums.RocketsAttackType.LINEAR);
            // The launcher takes the ring as its pool of eight rockets and the station's own
            // transform as their spawn point.
            go.AddComponent<RageRocketsLauncher>().Set("RageRocketsPool", ring.transform).Set("Spawn", go.transform);

            var station = go.AddComponent<StationHandler>();
            // Set returns the StationHandler, so the whole chain is the return value; the body
            // renderer is a MeshRenderer on StationBody, separate from the turret sprite.
            return station.Set("bodyRenderer", body.AddComponent<MeshRenderer>()).Set("laserShellsSpawn", muzzle).Set("laserShellsPM", lasers)
                .Set("stationTurret", turret).Set("stationBody", body.transform)
                .Set("cureEffect", Particles("CureEffect", go.transform)).Set("flash", Particles("Flash", muzzle));
        }

        /// <summary>The HUD: the station's health bar and damage frame, the boss bar that UIController keeps, the rage button.</summary>
        static void Hud(Transform canvas, StationHandler station)
        {
            // The fill is a 300 by 30 green image inside the HealthBar rect near the top left;
            // PlayerHealthBar goes on that rect, which is reached as the fill's parent.
            Image fill = Build.Image("Fill", Build.Rect("HealthBar", canvas, -700f, 500f, 300f, 30f), 0f, 0f, 300f, 30f, Color.green);
            station.Set("healthBar", fill.transform.parent.gameObject.AddComponent<PlayerHealthBar>().Set("healthFillImage", fill));
            // The frames rect and both frame images use Screen.width and Screen.height as read
            // here, so their size is fixed when the scene is built and does not follow a later
            // change of screen size.
            Transform frames = Build.Rect("ScreenFrames", canvas, 0f, 0f, Screen.width, Screen.height);
            station.Set("screanSmoothUI", frames.gameObject.AddComponent<ScreanSmoothUI>()
                .Set("damageFrame", Build.Image("DamageFrame", frames, 0f, 0f, Screen.width, Screen.height, Color.red))
                .Set("healFrame", Build.Image("HealFrame", frames, 0f, 0f, Screen.width, Screen.height, Color.green)));
            // The boss bar is a 600 by 20 slider at y 440, just under the 800 wide progress bar at
            // y 500.
            canvas.gameObject.AddComponent<UIController>().Set("healthProgressBar",
                Build.Rect("BossHealthBar", canvas, 0f, 440f, 600f, 20f).gameObject.AddComponent<Slider>());

            Button button = Build.Button("RageRocketsButton", canvas, 800f, -400f, null);
            var rage = button.gameObject.AddComponent<RageRocketsButtonController>().Set("spaceGameType", Enums.SpaceGameType.SHOOTER)
                .Set("blockFiller", Build.Image("BlockFiller", button.transform, 0f, 0f, 240f, 80f, Color.gray));
            // The click is wired here to ActivateRockets on the controller that sits on the button
            // itself; the gray 240 by 80 block filler is a child of the button.
            button.onClick.AddListener(rage.ActivateRockets);
        }

        /// <summary>A pool of asteroids of one size, each tagged Asteroid: small and medium drift to the centre as the
        /// black hole pulls them, the large one moves itself and has its hit flash.</summary>
        static EnemyAsteroidsPoolManager Asteroids(string name, float radius, BonusesPoolManager bonuses, EnemyRocketsPoolManager rockets,
            EffectsPoolManager explosions)
        {
            var pool = Build.Object(name).AddComponent<EnemyAsteroidsPoolManager>().Set("explosionsPM", explosions);
            pool.bonusesPoolManager = bonuses;
            pool.enemyRocketsPoolManager = rockets;
            // Only medium and large asteroids get a dust pool; a name such as AsteroidsMediumDust
            // ends in t, so the TrimEnd in Effects leaves its effect names unchanged.
            EffectsPoolManager dust = name == "AsteroidsSmall" ? null : Effects(name + "Dust", 1.5f);
            for (int i = 0; i < 3; i++)
            {
                // Replace turns the pool name into the asteroid name, so the AsteroidsLarge pool
                // holds three objects named AsteroidLarge, each a sprite twice its radius across.
                GameObject asteroid = Body(name.Replace("Asteroids", "Asteroid"), pool.transform, radius, "Asteroid", false);
                switch (name)
                {
                    case "AsteroidsSmall":
                        asteroid.AddComponent<AsteroidSmallHandler>();
                        asteroid.AddComponent<BlackHoleCenterMover>().Set("asteroidSize", Enums.AsteroidSize.SMALL);
                        break;
                    case "AsteroidsMedium":
                        asteroid.AddComponent<AsteroidMediumHandler>().Set("dustPM", dust);
                        asteroid.AddComponent<BlackHoleCenterMover>().Set("asteroidSize", Enums.AsteroidSize.MEDIUM);
                        break;
                    // The default branch takes AsteroidsLarge and any other name; the large
                    // asteroid gets no BlackHoleCenterMover, and its hit effect sprite starts
                    // inactive.
                    default:
                        Build.Sprite("HitEffect", asteroid.transform, 0f, 0f).gameObject.SetActive(false);
                        asteroid.AddComponent<AsteroidLargeHandler>().Set("dustPM", dust);
                        break;
                }
            }
            return pool;
        }

        /// <summary>The bonuses an asteroid may leave (each with its pick-up particles as first child) and the crystal.</summary>
        static BonusesPoolManager Bonuses(ShieldController shield)
        {
            var pool = Build.Object("Bonuses").AddComponent<BonusesPoolManager>();
            pool.ShieldController = shield;
            var anger = Build.Object("DestroyAllAnger").AddComponent<Animation>();
            anger.clip = Build.Clip("anger", 1f);
            // One bonus object is made for each value of BonusHandler.Type, so adding a value to
            // that enum adds a bonus here with no other change.
            foreach (BonusHandler.Type type in System.Enum.GetValues(typeof(BonusHandler.Type)))
            {
                GameObject bonus = Build.Sprite("Bonus_" + type, pool.transform, 0f, 0f, 0.8f, 0.8f).gameObject;
                Particles("PickUp", bonus.transform);
                // The trigger of radius 0.4 is half of the 0.8 sprite's width; every bonus shares
                // the single DestroyAllAnger animation and starts inactive.
                Trigger(bonus, 0.4f);
                bonus.AddComponent<BonusHandler>().Set("destroyAllAnger", anger).type = type;
                bonus.SetActive(false);
            }
            // The crystal hides itself as it wakes, so it is active in the scene.
            GameObject crystal = Body("Crystal", pool.transform, 0.3f, "Untagged", true);
            crystal.AddComponent<CrystalController>();
            return pool;
        }

        /// <summary>Mockingbirds: a chunk of eight flies one of the paths, each firing a homing shell on the way.</summary>
        static void Mockingbirds(EffectsPoolManager explosions)
        {
            GameObject paths = Build.Object("MockingbirdPaths");
            // The two paths mirror each other through the origin: each point of the second is the
            // first path's point negated, so one crosses above the station from left to right and
            // the other below it from right to left.
            Path(paths.transform, new Vector2(-10f, 3f), new Vector2(-4f, 4.5f), new Vector2(0f, 3f), new Vector2(4f, 2f), new Vector2(10f, 4f));
            Path(paths.transform, new Vector2(10f, -3f), new Vector2(4f, -4.5f), new Vector2(0f, -3f), new Vector2(-4f, -2f), new Vector2(-10f, -4f));
            // The shell is a prefab with a 0.3 sprite child, a kinematic body, a 0.15 trigger and
            // a non-looping ShellExplosion prefab for its blast; all eight mockingbirds share it.
            GameObject shell = EngineHost.Prefab("EnemyMBShell");
            Build.Sprite("Sprite", shell.transform, 0f, 0f, 0.3f, 0.3f);
            shell.AddComponent<Rigidbody2D>().isKinematic = true;
            Trigger(shell, 0.15f);
            GameObject blast = EngineHost.Prefab("ShellExplosion");
            blast.AddComponent<ParticleSystem>().loop = false;
            shell.AddComponent<EnemyMBShellController>().Set("explosionPrefab", blast);

            var pool = Build.Object("Mockingbirds").AddComponent<MockingbirdShipsPoolManager>().Set("pathes", paths);
            // Eight mockingbirds of radius 0.5 are built inactive, and only the eighth, where i is
            // 7, is marked as last in its chunk.
            for (int i = 0; i < 8; i++)
            {
                GameObject bird = Body("Mockingbird", pool.transform, 0.5f, "EnemyShip", false);
                Transform model = Build.Object("Model", bird.transform).transform;
                bird.AddComponent<Parent3dModelRotator>().Set("enemyShipType", Enums.EnemyShipType.SPACE_SHIP).Set("tilt", 20f).model = model.gameObject;
                bird.AddComponent<MockingbirdController>().Set("enemyMBShell", shell).Set("explosionsPM", explosions).Set("isLastInChunk", i == 7);
            }
        }

        static void Path(Transform paths, params Vector2[] points)
        {
            // Paths are named by the parent's child count at the time of the call, so the first
            // call makes Path0 and the second Path1, each with points Point0 to Point4.
            Transform path = Build.Object("Path" + paths.childCount, paths).transform;
            for (int i = 0; i < points.Length; i++) Build.Object("Point" + i, path, points[i].x, points[i].y);
        }

        /// <summary>The planets behind the station, one shown by the level (inactive here); three of them drift as the
        /// asset pack's background controllers move them, over a drifting star field.</summary>
        static GameObject[] Backgrounds()
        {
            Build.Sprite("Background", null, 0f, 0f, 30f, 12f).gameObject.AddComponent<SpaceShooterBackgroundController>();
            var planets = new GameObject[5];
            for (int i = 0; i < planets.Length; i++)
            {
                // All five planets share position 5, 0 and size 6 by 6; Planet2, Planet3 and
                // Planet4 get the level 2 to 4 controllers, Planet1 and Planet5 get none, and all
                // of them start inactive.
                planets[i] = Build.Sprite("Planet" + (i + 1), null, 5f, 0f, 6f, 6f).gameObject;
                if (i == 1) planets[i].AddComponent<BackgroundLevel2Controller>();
                if (i == 2) planets[i].AddComponent<BackgroundLevel3Controller>();
                if (i == 3) planets[i].AddComponent<BackgroundLevel4Controller>();
                planets[i].SetActive(false);
            }
            return planets;
        }

        /// <summary>A moving thing that triggers on touch: a sprite with a kinematic body and a trigger circle.</summary>
        static GameObject Body(string name, Transform parent, float radius, string tag, bool active)
        {
            // The sprite is 2r across and the trigger circle has radius r, so the collider matches
            // the sprite; a radius of 0.5 gives a 1 by 1 sprite.
            GameObject go = Build.Sprite(name, parent, 0f, 0f, 2f * radius, 2f * radius).gameObject;
            go.tag = tag;
            var body = go.AddComponent<Rigidbody2D>();
            body.isKinematic = true;
            body.gravityScale = 0f;
            Trigger(go, radius);
            // Activation is set last, after the body and collider are in place.
            go.SetActive(active);
            return go;
        }

        static void Trigger(GameObject go, float radius)
        {
            var circle = go.AddComponent<CircleCollider2D>();
            circle.isTrigger = true;
            circle.radius = radius;
        }

        static EffectsPoolManager Effects(string name, float delay)
        {
            // Each effects pool holds four inactive particle effects named by trimming trailing s
            // letters, so Explosions gets four Explosion children.
            var pool = Build.Object(name).AddComponent<EffectsPoolManager>().Set("delay", delay);
            for (int i = 0; i < 4; i++) Effect(name.TrimEnd('s'), pool.transform);
            return pool;
        }

        static void Effect(string name, Transform pool) => Particles(name, pool).gameObject.SetActive(false);

        /// <summary>
        /// Every particle system made here lasts one second, does not loop and does not play on
        /// awake, so it runs only when something starts it.
        /// </summary>
        static ParticleSystem Particles(string name, Transform parent)
        {
            var particles = Build.Object(name, parent).AddComponent<ParticleSystem>();
            particles.loop = false;
            particles.playOnAwake = false;
            particles.duration = 1f;
            return particles;
        }
    }
}
