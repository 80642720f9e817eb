// The scenes the player can load: each FenveFen.Scenes name with the builder that makes its objects.
using System;
using System.Collections.Generic;
using System.Linq;
using FenveFen;
using UnityEngine;

namespace GamePlayer
{
    /// <summary>
    /// Maps each Scenes value to the code that builds its objects and hands the whole table to
    /// EngineHost; Program calls RegisterAll once before it looks up any scene.
    /// </summary>
    public static class SceneBuilders
    {
        /// <summary>
        /// nameof yields "InitScene", the same text as the enum value's ToString, which is the name
        /// RegisterAll uses, so the default always matches a registered scene.
        /// </summary>
        public const string DefaultScene = nameof(Scenes.InitScene);

        /// <summary>
        /// Built with indexer assignments, so a key written twice keeps the later builder instead
        /// of throwing; the planet-final and platformer entries are lambdas that pass their scene
        /// or hook to a shared builder.
        /// </summary>
        static readonly Dictionary<Scenes, Action> builders = new Dictionary<Scenes, Action>
        {
            // the boot, the menu and the comics
            [Scenes.InitScene] = Menus.InitScene,
            [Scenes.MainMenu] = Menus.MainMenu,
            [Scenes.ComicStoryPart1_8] = ComicScenes.ComicStoryPart1_8,
            [Scenes.ComicStoryPart9_15] = ComicScenes.ComicStoryPart9_15,
            [Scenes.ComicStoryFinal1] = ComicScenes.ComicStoryFinal1,
            [Scenes.ComicStoryFinal2] = ComicScenes.ComicStoryFinal2,
            [Scenes.JunglePlanet_FinalComic] = () => ComicScenes.PlanetFinal(Scenes.JunglePlanet_FinalComic),
            [Scenes.LavaPlanet_FinalComic] = () => ComicScenes.PlanetFinal(Scenes.LavaPlanet_FinalComic),
            [Scenes.IcePlanet_FinalComic] = () => ComicScenes.PlanetFinal(Scenes.IcePlanet_FinalComic),
            [Scenes.StonePlanet_FinalComic] = () => ComicScenes.PlanetFinal(Scenes.StonePlanet_FinalComic),
            [Scenes.WaterPlanet_Final] = () => ComicScenes.PlanetFinal(Scenes.WaterPlanet_Final),
            // the space map
            [Scenes.SpaceMapNew] = SpaceMapScene.SpaceMapNew,

            // SpaceFly
            [Scenes.SpaceFly] = SpaceFlyScenes.SpaceFly,
            [Scenes.SpaceFlyComics] = SpaceFlyScenes.SpaceFlyComics,

            // SpaceShooter
            [Scenes.SpaceShooter] = SpaceShooterLevel.SpaceShooter,

            // the platformer levels
            // (each is the shared level; a scene's own pieces go in its hook: PlatformerLevels.Level(pieces))
            [Scenes.JunglePlanet_Forest] = () => PlatformerLevels.Level(),
            [Scenes.IcePlanet_Start] = () => PlatformerLevels.Level(PlatformerBosses.IcePlanetStart),
            [Scenes.IcePlanet_Turret] = () => PlatformerLevels.Level(PlatformerBosses.IcePlanetTurret),
            [Scenes.IcePlanet_BunkerPart1] = () => PlatformerLevels.Level(),
            [Scenes.IcePlanet_Part2] = () => PlatformerLevels.Level(),
            [Scenes.IcePlanet_BunkerBoss] = () => PlatformerLevels.Level(PlatformerBosses.IcePlanetBunkerBoss),
            [Scenes.JunglePlanet_Cave] = () => PlatformerLevels.Level(),
            [Scenes.JunglePlanet_Tree] = () => PlatformerLevels.Level(),
            [Scenes.JunglePlanet_BossFight] = () => PlatformerLevels.Level(PlatformerBosses.JunglePlanetBossFight),
            [Scenes.LavaPlanet_Start] = () => PlatformerLevels.Level(PlatformerBosses.LavaPlanetStart),
            [Scenes.LavaPlanet_Part2] = () => PlatformerLevels.Level(PlatformerBosses.LavaPlanetPart2),
            [Scenes.LavaPlanet_Boss] = () => PlatformerLevels.Level(PlatformerBosses.LavaPlanetBoss),
            [Scenes.WaterPlanet_Start] = () => PlatformerLevels.Level(PlatformerBosses.WaterPlanetStart),
            [Scenes.WaterPlanet_Part2] = () => PlatformerLevels.Level(PlatformerBosses.WaterPlanetPart2),
            [Scenes.WaterPlanet_Boss] = () => PlatformerLevels.Level(PlatformerBosses.WaterPlanetBoss),
            [Scenes.StonePlanet_Outdoors] = () => PlatformerLevels.Level(),
            [Scenes.StonePlanet_Underground] = () => PlatformerLevels.Level(),
            [Scenes.StonePlanet_Boss] = () => PlatformerLevels.Level(PlatformerBosses.StonePlanetBoss),

            // the ad test screens
            [Scenes.Sample] = AdScreens.Sample,

        };

        /// <summary>
        /// Enum names in the dictionary's enumeration order; Program prints them when it is given
        /// an unknown scene.
        /// </summary>
        public static IEnumerable<string> Names => builders.Keys.Select(s => s.ToString());

        /// <summary>
        /// Registers the sounds first, then every scene under its enum name with its builder, so
        /// the builders can look up sounds when a scene loads.
        /// </summary>
        public static void RegisterAll()
        {
            Sounds.Register();
            // The enum's integer value is passed along with the name and the builder.
            foreach (var scene in builders) EngineHost.RegisterScene(scene.Key.ToString(), scene.Value, (int)scene.Key);
        }
    }
}
