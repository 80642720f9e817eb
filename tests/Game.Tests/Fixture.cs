// Loads a scene the way the player does: a fresh engine, the player's builders, then frames.
using System;
using System.IO;
using GamePlayer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public static class Fixture
    {
        /// <summary>A fresh engine with an empty save folder, and the scene loaded.</summary>
        public static void Load(string scene)
        {
            string saves = Path.Combine(Path.GetTempPath(), "SpaceDogsTests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", saves);
            EngineHost.Reset();
            SceneBuilders.RegisterAll();
            EngineHost.LoadScene(scene);
        }
    }
}
