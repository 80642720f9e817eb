/*
 * Tests for the comic scenes on the host engine. NextButton steps through the pages that
 * TestingChangePart holds, and each page plays its numbered voice line. Frames switch as their
 * animation ends, SoundFX plays a list of sounds one after another, and the comic then moves on to
 * the next scene.
 */
using System.Linq;
using Comics;
using FenveFen;
using GamePlayer;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class ComicsTests : NoErrorsLogged
    {
        [Fact]
        public void ThePagesStepOnWithTheirVoiceLinesThenTheNextSceneLoads()
        {
            Fixture.Load("ComicStoryPart1_8");
            // An empty scene is registered under SpaceFlyComics' build index so that the comic's
            // ending has a scene to load.
            EngineHost.RegisterScene("SpaceFlyComics", () => { }, (int)Scenes.SpaceFlyComics);
            GameObject[] pages = Object.FindObjectOfType<TestingChangePart>().parts;
            for (int page = 0; page < pages.Length; page++)
            {
                if (page > 0) Click("Canvas/NextButton");
                EngineHost.Run(0.6f);
                // Exactly one page is active, the current one.
                Assert.Equal(new[] { page }, Enumerable.Range(0, pages.Length).Where(i => pages[i].activeSelf));
                Assert.True(AudioController.IsSoundPlaying($"ComicStoryPart1_8_{page + 1}"), $"page {page + 1} speaks");
                if (page > 0) Assert.False(AudioController.IsSoundPlaying($"ComicStoryPart1_8_{page}"), "the last page's line stops");
            }

            // the last page's line ends, then the screen fades into the next scene
            EngineHost.Run(2f);
            Assert.Equal("ComicStoryPart1_8", Scene);
            EngineHost.Run(2.1f);
            Assert.Equal("SpaceFlyComics", Scene);
        }

        [Fact]
        public void NextOnTheLastPageGoesOnAtOnce()
        {
            Fixture.Load("StonePlanet_FinalComic");
            int pages = Object.FindObjectOfType<TestingChangePart>().parts.Length;
            for (int i = 0; i < pages; i++)
            {
                // Each click advances a page. The click on the last page loads ComicStoryFinal1 at
                // once, with no wait for its line.
                Click("Canvas/NextButton");
                EngineHost.Frame();
            }
            Assert.Equal("ComicStoryFinal1", Scene);
        }

        [Fact]
        public void TheFirstFrameGivesWayToTheSecondAtTheEndOfItsAnimation()
        {
            Fixture.Load("ComicStoryPart1_8");
            GameObject first = EngineHost.FindPath("Comic/Page1/Frame1"), second = EngineHost.FindPath("Comic/Page1/Frame2");
            EngineHost.Run(2.9f);
            Assert.True(first.activeSelf && !second.activeSelf);
            // Frame1 gives way to Frame2 between 2.9 s and 3.1 s after the scene loads.
            EngineHost.Run(0.2f);
            Assert.True(!first.activeSelf && second.activeSelf);
        }

        [Fact]
        public void AFramesSoundsPlayEachAfterTheOneBeforeAndItsDelay()
        {
            Fixture.Load("ComicStoryPart1_8");
            var sounds = EngineHost.FindPath("Comic/Page1/Frame1").GetComponent<SoundFX>();
            // This replaces the frame's sound list with three sounds, each with a delay of 0.2 s.
            // cf-2 is playing by 1.3 s and cf-3 by 2.5 s, each after the one before.
            sounds.Set("soundFXNames", new[] { "cf-1", "cf-2", "cf-3" }.Select(n => new SoundFX.Sound { name = n, delay = 0.2f }).ToArray());
            sounds.PlayListSoundsAllDelays();   // as its animation calls it
            EngineHost.Run(1.3f);
            Assert.True(AudioController.IsSoundPlaying("cf-2"));
            EngineHost.Run(1.2f);
            Assert.True(AudioController.IsSoundPlaying("cf-3"));
        }

        [Fact]
        public void TheShellsRingOnTheGround()
        {
            Fixture.Load("ComicStoryPart1_8");
            Click("Canvas/NextButton");
            bool rang = false;
            // Within 180 frames (3 s) after the first Next, one of the three ground sounds,
            // numbered 0 to 2, must be playing.
            for (int frame = 0; frame < 180 && !rang; frame++)
            {
                EngineHost.Frame();
                rang = Enumerable.Range(0, 3).Any(n => AudioController.IsSoundPlaying("сs_gilsa_ground_" + n));
            }
            Assert.True(rang);
        }
    }
}
