// The scenes the player can load: each FenveFen.Scenes name with the builder that makes its objects.
using System;
using System.Collections.Generic;
using System.Linq;
using FenveFen;
using UnityEngine;

namespace GamePlayer
{
    public static class SceneBuilders
    {
        public const string DefaultScene = nameof(Scenes.JunglePlanet_Forest);

        static readonly Dictionary<Scenes, Action> builders = new Dictionary<Scenes, Action>
        {
            [Scenes.JunglePlanet_Forest] = PlatformerLevels.JunglePlanetForest,
        };

        public static IEnumerable<string> Names => builders.Keys.Select(s => s.ToString());

        public static void RegisterAll()
        {
            Sounds.Register();
            foreach (var scene in builders) EngineHost.RegisterScene(scene.Key.ToString(), scene.Value, (int)scene.Key);
        }
    }
}
