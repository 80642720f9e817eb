// The platformer levels: what their scene files hold, made in code. Every level is the shared level: its initiate
// scripts with the camera, HUD and player prefabs they instantiate, the ground and the spawn points; then the scene's
// own pieces: the shared level pieces of PlatformerPieces, then enemies and bosses, added by a plain per-scene hook:
// Level(scenePieces).
using System;
using System.Collections.Generic;
using Platformer;
using Platformer.Attack;
using Platformer.Background;
using Platformer.Initiate;
using Platformer.LevelLogic;
using Platformer.Player;
using Platformer.UI;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GamePlayer
{
    public static partial class PlatformerLevels
    {
        /// <summary>The shared level as a scene's hook finds it.</summary>
        public sealed class SharedLevel
        {
            /// <summary>The level's ground and pieces.</summary>
            public Transform Root;
            /// <summary>LevelPlayerInitiate's spawn points: the start, then the checkpoints (add to it to add one).</summary>
            public List<Transform> SpawnPoints;
            public LevelCameraInitiate Camera;
            public LevelPlayerInitiate Player;
            public LevelSoundInitiate Music;

            /// <summary>A piece of ground (tag and layer "Ground"); its top at y.</summary>
            public BoxCollider2D Ground(string name, float x, float y, float width, float height = 2f)
            {
                GameObject go = Build.Sprite(name, Root, x, y - height / 2f, width, height).gameObject;
                go.tag = "Ground";
                go.layer = GroundLayer;
                var box = go.AddComponent<BoxCollider2D>();
                box.size = new Vector2(width, height);
                return box;
            }

            /// <summary>A checkpoint the player can buy, the next spawn point.</summary>
            public SavePointPlayer SavePoint(float x, float y)
            {
                GameObject go = Build.Object("SavePoint" + SpawnPoints.Count, Root, x, y);
                Trigger(go, 2f, 4f);
                var point = go.AddComponent<SavePointPlayer>().Set("activateSound", Sound("checkpoint"))
                    .Set("_Animator", go.AddComponent<Animator>()).Set("deactivateOnAlready", new GameObject[0]);
                for (int i = 1; i <= 3; i++) point.Set("particlesOnActive" + i, Particle("Active" + i, go.transform, false));
                point.Set("particleOnSwitchScene", Particle("Switch", go.transform, false));
                SpawnPoints.Add(go.transform);
                return point;
            }
        }

        // The layers the game's code names (LayerMask.GetMask / NameToLayer).
        public const int GroundLayer = 8, EntityLayer = 9, EnemyLayer = 10, DestroyedLayer = 11;

        /// <summary>
        /// The shared level of the running scene: the services, the results table, the ground and spawn points, the
        /// initiate scripts; then the scene's own pieces.
        /// </summary>
        public static void Level(Action<SharedLevel> scenePieces = null)
        {
            Menus.Services();
            EngineHost.DefineLayer(GroundLayer, "Ground");
            EngineHost.DefineLayer(EntityLayer, "Entity");
            EngineHost.DefineLayer(EnemyLayer, "EnemyEntity");
            EngineHost.DefineLayer(DestroyedLayer, "DestroedEntity");
            if (!TableOfResults.Instance) SpaceMapScene.ResultsTable();

            var level = new SharedLevel { Root = Build.Object("Level").transform, SpawnPoints = new List<Transform>() };
            level.Ground("Ground", 40f, 0f, 120f);
            level.SpawnPoints.Add(Build.Object("Start", level.Root, 0f, 1f).transform);
            level.SavePoint(30f, 1f);
            level.SavePoint(60f, 1f);
            GameObject abyss = Build.Object("OutOfGround", level.Root, 40f, 12f);
            Trigger(abyss, 160f, 44f);
            abyss.AddComponent<OutOfGround>();

            string planet = SaveManager.GetPlanetName(SaveManager.GetCurrSceneName());
            GameObject initiate = Build.Object("LevelInitiate");
            level.Camera = initiate.AddComponent<LevelCameraInitiate>();
            level.Camera.mainCameraPrefab = CameraPrefab();
            level.Camera.mainCanvasPrefab = HudPrefab();
            level.Camera.minimalCameraPosition = Build.Object("CameraMin", null, -20f, -10f).transform;
            level.Camera.maximalCameraPosition = Build.Object("CameraMax", null, 100f, 30f).transform;
            level.Player = initiate.AddComponent<LevelPlayerInitiate>().Set("playerPrefab", PlayerPrefab())
                .Set("runningSound", Sound(planet + "_steps")).Set("fallParticlePrefab", ParticlePrefab("FallDust"))
                .Set("trackOnGroundPrefab", ParticlePrefab("GroundTrack")).Set("playerSpawnsArray", level.SpawnPoints);
            level.Music = initiate.AddComponent<LevelSoundInitiate>().Set("levelMusicVolume", 0.6f)
                .Set("levelMusic", new[] { Sound(planet + "_music", 60f) }).Set("levelLoopEffects", new[] { Sound(planet + "_ambient", 30f) });

            PlatformerPieces.Place(level);
            scenePieces?.Invoke(level);
            PlatformerEnemies.Place(level);
        }

        /// <summary>The camera's container (what the camera follows with) with the camera, its sound and its listener.</summary>
        static GameObject CameraPrefab()
        {
            GameObject container = EngineHost.Prefab("CameraContainer");
            container.AddComponent<DontDestroyThis>();
            GameObject go = Build.Object("Main Camera", container.transform);
            go.tag = "MainCamera";
            go.transform.localPosition = new Vector3(0f, 0f, -10f);
            go.AddComponent<Camera>().orthographicSize = 7f;
            go.AddComponent<CameraPlatformer>();
            var audio = go.AddComponent<AudioPlatformer>().Set("mainMixer", new AudioMixer { name = "PlatformerMixer" });
            foreach (string group in new[] { "playerGroup", "importantGroup", "musicGroup", "effectGroup", "attackGroup" })
                audio.Set(group, new AudioMixerGroup { name = group });
            return container;
        }

        internal static BoxCollider2D Trigger(GameObject go, float width, float height)
        {
            var box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(width, height);
            return box;
        }

        internal static AudioClip Sound(string name, float seconds = 0.5f) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

        internal static ParticleSystem Particle(string name, Transform parent, bool loop, float duration = 1f)
        {
            var particle = Build.Object(name, parent).AddComponent<ParticleSystem>();
            particle.playOnAwake = false;
            particle.loop = loop;
            particle.duration = duration;
            return particle;
        }

        internal static GameObject ParticlePrefab(string name, float duration = 1f)
        {
            GameObject prefab = EngineHost.Prefab(name);
            var particle = prefab.AddComponent<ParticleSystem>();
            particle.playOnAwake = false;
            particle.loop = false;
            particle.duration = duration;
            return prefab;
        }
    }
}
