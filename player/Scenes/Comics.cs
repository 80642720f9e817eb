// The comic scenes: pages shown one after another, each with its voice line; a tap on Next turns the page.
using Comics;
using FenveFen;
using GilzesLogic;
using UnityEngine;

namespace GamePlayer
{
    public static class ComicScenes
    {
        const float VoiceLength = 2f;

        public static void ComicStoryPart1_8() => Comic(Scenes.ComicStoryPart1_8, 8, Scenes.SpaceFlyComics, shells: true);
        public static void ComicStoryPart9_15() => Comic(Scenes.ComicStoryPart9_15, 7, Scenes.SpaceMapNew);
        public static void ComicStoryFinal1() => Comic(Scenes.ComicStoryFinal1, 3, Scenes.ComicStoryFinal2);
        public static void ComicStoryFinal2() => Comic(Scenes.ComicStoryFinal2, 3, Scenes.MainMenu);
        /// <summary>A planet's friend saved: back to the map; after the last planet, Stone, the story's end.</summary>
        public static void PlanetFinal(Scenes scene) =>
            Comic(scene, 3, scene == Scenes.StonePlanet_FinalComic ? Scenes.ComicStoryFinal1 : Scenes.SpaceMapNew);

        /// <summary>
        /// The pages: each plays its voice line as its animation starts; the last one's line ends in the next scene,
        /// and Next after the last page goes there too. The first page shows its two frames in turn.
        /// </summary>
        static void Comic(Scenes scene, int pages, Scenes next, bool shells = false)
        {
            Menus.Services();
            Build.MainCamera(5f);
            var comic = Build.Object("Comic").AddComponent<TestingChangePart>();
            comic.nextScene = next;
            comic.parts = new GameObject[pages];
            for (int i = 0; i < pages; i++)
            {
                string line = $"{scene}_{i + 1}";
                Sounds.Add(line, VoiceLength);
                GameObject page = Build.Object("Page" + (i + 1), comic.transform);
                page.AddComponent<Animator>().runtimeAnimatorController =
                    new RuntimeAnimatorController(Build.Clip("Page" + (i + 1), VoiceLength + 1f, (0.5f, "StartPlaySounds", null)));
                page.AddComponent<CX_SoundScenes>().Set("soundNames", new[] { line }).Set("nextScene", next).isGoToNewScenes = i == pages - 1;
                page.SetActive(i == 0);
                comic.parts[i] = page;
            }
            Frames(comic.parts[0].transform);
            if (shells) Shells(comic.parts[1].transform);
            Transform canvas = Build.Canvas("Canvas").transform;
            Build.Button("NextButton", canvas, 800f, -450f, comic.LoadNextPart).gameObject.AddComponent<ButtonClickSound>();
        }

        /// <summary>Two frames of a page: the first gives way to the second at the end of its animation.</summary>
        static void Frames(Transform page)
        {
            GameObject second = Build.Sprite("Frame2", page, 0f, 0f, 8f, 6f).gameObject;
            second.SetActive(false);
            GameObject first = Build.Sprite("Frame1", page, 0f, 0f, 8f, 6f).gameObject;
            first.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController(Build.Clip("Frame1", 3f, (3f, "StartNewAnim", null)));
            first.AddComponent<SoundFX>().Set("nextSceneObj", second);
        }

        /// <summary>Spent shells that jump out, fall and ring on the ground; a tap kicks them.</summary>
        static void Shells(Transform page)
        {
            GameObject ground = Build.Object("Ground", page, 0f, -4f);
            ground.tag = "Ground";
            ground.AddComponent<BoxCollider2D>().size = new Vector2(20f, 1f);
            for (int i = 0; i < 3; i++)
            {
                GameObject shell = Build.Sprite("Shell" + i, page, -1f + i, 0f, 0.2f, 0.4f).gameObject;
                shell.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.4f);
                shell.AddComponent<G_Buttons>();
            }
        }
    }
}
