// Loads a scene the way the player does: a fresh engine, the player's builders, then frames.
using System;
using System.IO;
using GamePlayer;
using GooglePlayGames;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public static class Fixture
    {
        /// <summary>The save folder of this test run (the game reads its path once).</summary>
        public static readonly string Saves = Path.Combine(Path.GetTempPath(), "SpaceDogsTests", Guid.NewGuid().ToString("N"));

        static Fixture() => Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Saves);

        /// <summary>A fresh engine and an empty save folder (a first start), then the scene loaded.</summary>
        public static void Load(string scene)
        {
            if (Directory.Exists(Saves)) Directory.Delete(Saves, true);
            Directory.CreateDirectory(Saves);   // as on a device, the app's data folder is there (SaveManager writes into it)
            Restart(scene);
        }

        /// <summary>A new start of the game on the saves that are there, at that scene.</summary>
        public static void Restart(string scene)
        {
            EngineHost.Reset();
            PlayGamesPlatform.Instance.SignOutForTest();
            SaveManager.saveData = null;
            DontDestroyThis.destroyOnNextScene = false;
            SceneBuilders.RegisterAll();
            EngineHost.LoadScene(scene);
        }
    }
}
