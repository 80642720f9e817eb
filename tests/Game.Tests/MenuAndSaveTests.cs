/*
 * Drives the game from its boot scene to the main menu and checks what the player's progress and
 * settings become across restarts. Progress is written to a save file in the fixture's saves
 * folder and read back by a later start. A damaged, missing or partly empty save is filled with
 * fresh data, a save that cannot be written is logged while play goes on, and a cloud save taken
 * while signed in wins only when it is further on. Most tests call StartAtMenu, change something,
 * then call it again with again set, so the second start reads what the first left on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FenveFen;
using GooglePlayGames;
using Platformer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class MenuAndSaveTests : NoErrorsLogged
    {
        /// <summary>
        /// The save's full path. Several tests damage, delete or block this exact path, and the
        /// boot test checks that the first load writes it.
        /// </summary>
        static string SaveFile => Path.Combine(Fixture.Saves, "werwerwgdfgdthrjytyufghe");

        /// <summary>A start of the game (a first one unless again), on to the main menu with its music.</summary>
        static void StartAtMenu(bool again = false, bool signedIn = false)
        {
            // A restart keeps the saves folder, so the new start reads what the previous one
            // wrote. signedIn decides whether the restarted game is signed in to the cloud.
            if (again) Fixture.Restart("InitScene", signedIn);
            else Fixture.Load("InitScene");
            // 0.1 s of play is enough for the boot scene to hand over to MainMenu. If it has not,
            // the assert fails the calling test at once.
            EngineHost.Run(0.1f);
            Assert.Equal("MainMenu", Scene);
        }

        /// <summary>
        /// Finds the one audio source on AudioController that is playing the named clip. Single
        /// throws if no source or more than one plays it, so a call also checks that the clip plays
        /// exactly once.
        /// </summary>
        static AudioSource Playing(string clip) =>
            GameObject.Find("AudioController").GetComponents<AudioSource>().Single(s => s.isPlaying && s.clip.name == clip);

        // ---- the start ----

        [Fact]
        public void InitSceneBootsTheSavesAndGoesOnToTheMainMenu()
        {
            // Load runs no frame. The save file already exists here, the menu comes one frame
            // later, and its music the frame after that.
            Fixture.Load("InitScene");
            Assert.True(File.Exists(SaveFile), "the boot writes a fresh save");
            Assert.Equal(1, SaveManager.GetCurrentLevel());
            EngineHost.Frame();
            Assert.Equal("MainMenu", Scene);
            EngineHost.Frame();
            Assert.True(AudioController.IsSoundPlaying("main_theme"));
            Assert.NotNull(SceneLoader.Instance);
        }

        /// <summary>
        /// Without the comics done, Play leads to the first comic scene. With them done and saved,
        /// a restart reads the flag and Play leads to the space map instead.
        /// </summary>
        [Theory]
        [InlineData(false, "ComicStoryPart1_8")]
        [InlineData(true, "SpaceMapNew")]
        public void PlayGoesToTheComicsUntilTheyAreDoneThenToTheSpaceMap(bool comicsDone, string next)
        {
            StartAtMenu();
            if (comicsDone)
            {
                SaveManager.SetComicsDone();
                SaveManager.SaveData();
                StartAtMenu(again: true);
            }
            // SpaceMapNew is registered with an empty builder under its Scenes index, so a load by
            // that index can complete.
            EngineHost.RegisterScene("SpaceMapNew", () => { }, (int)Scenes.SpaceMapNew);
            Click("Canvas/PlayButton");
            // The menu is still shown after 0.4 s and the next scene is in by 0.6 s, so the change
            // waits out a delay between those two times.
            EngineHost.Run(0.4f);
            Assert.Equal("MainMenu", Scene);
            EngineHost.Run(0.2f);
            Assert.Equal(next, Scene);
        }

        // ---- the local save ----

        [Fact]
        public void ProgressIsWrittenToTheSaveFileAndReadBackByANewStart()
        {
            StartAtMenu();
            SaveManager.SetCurrentLevel(5);
            SaveManager.SetTotalHeals(4);
            SaveManager.SetTotalBombshels(2);
            SaveManager.UnlockWeapon(AttackType.Shotgun);
            SaveManager.EquipWeapon(AttackType.Shotgun);
            SaveManager.SetSavedPointOnPlanet("IcePlanet_Turret", 2);
            SaveManager.SetTotalCrystals(120);

            // The new start reads every value back. The saved point on the ice planet makes
            // IcePlanet_Start a continuation, while the lava planet, never touched, is not.
            StartAtMenu(again: true);
            Assert.Equal(5, SaveManager.GetCurrentLevel());
            Assert.Equal(120, SaveManager.GetTotalCrystals());
            Assert.Equal(4, SaveManager.GetTotalHeals());
            Assert.Equal(2, SaveManager.GetTotalBombshels());
            Assert.Equal(AttackType.Shotgun, SaveManager.GetCurrWeaponID());
            // Asked by the planet's name alone, the saved point gives back the full scene name and
            // the point.
            SaveManager.GetSavedPointOnPlanet("IcePlanet", out string scene, out int point);
            Assert.Equal(("IcePlanet_Turret", 2), (scene, point));
            Assert.True(SaveManager.IsAContinuation(Scenes.IcePlanet_Start));
            Assert.False(SaveManager.IsAContinuation(Scenes.LavaPlanet_Start));
        }

        [Fact]
        public void ADamagedOrMissingSaveFileGivesAFreshSave()
        {
            StartAtMenu();
            int freshCrystals = SaveManager.GetTotalCrystals();
            SaveManager.SetCurrentLevel(5);
            SaveManager.SetTotalCrystals(50);
            // Three arbitrary bytes make the file unreadable as a save.
            File.WriteAllBytes(SaveFile, new byte[] { 1, 2, 3 });

            // This restart logs exactly one load error and falls back to fresh values: level 1,
            // the first boot's crystal count and the machine gun.
            StartAtMenu(again: true);
            Assert.Collection(Errors, e => Assert.StartsWith("Return catch: Error Load Data", e)); // and the fresh save is written
            Errors.Clear();
            Assert.Equal(1, SaveManager.GetCurrentLevel());
            Assert.Equal(freshCrystals, SaveManager.GetTotalCrystals());
            Assert.Equal(AttackType.MachineGun, SaveManager.GetCurrWeaponID());
            StartAtMenu(again: true);
            Assert.Empty(Errors); // the fresh save was written over the damaged file

            SaveManager.SetCurrentLevel(5);
            SaveManager.SetTotalCrystals(50);
            // A missing file gives the same fresh values as a damaged one, and a new file is
            // written.
            File.Delete(SaveFile);
            StartAtMenu(again: true);
            Assert.Equal(1, SaveManager.GetCurrentLevel());
            Assert.Equal(freshCrystals, SaveManager.GetTotalCrystals());
            Assert.True(File.Exists(SaveFile));
        }

        [Fact]
        public void ASaveWithAnOlderWeaponsTableGetsTheNewTableAndKeepsTheRest()
        {
            StartAtMenu();
            SaveManager.SetCurrentLevel(4);
            SaveManager.UnlockWeapon(AttackType.Shotgun);
            // Marking the weapons table as version 18 makes the next load treat it as older than
            // the current 19. The table is replaced, which drops the shotgun unlock, while the
            // level of 4 is kept.
            SaveManager.saveData.playerWeaponsData.fileVersion = 18;
            SaveManager.SaveData();

            StartAtMenu(again: true);
            Assert.Equal(4, SaveManager.GetCurrentLevel());
            Assert.False(SaveManager.IsUnlockWeapon(AttackType.Shotgun));
            Assert.Equal(19, SaveManager.saveData.playerWeaponsData.fileVersion);
        }

        [Fact]
        public void ASaveWithNoPlanetDataGivesFreshPlanetsAndKeepsTheCrystals()
        {
            StartAtMenu();
            SaveManager.SetTotalCrystals(50);
            // With planetData saved as null, the load rebuilds it. There is no continuation
            // afterwards, yet a new saved point works and the 50 crystals survive.
            SaveManager.saveData.planetData = null;
            SaveManager.SaveData();

            StartAtMenu(again: true);
            Assert.False(SaveManager.IsAContinuation(Scenes.IcePlanet_Start));
            SaveManager.SetSavedPointOnPlanet("IcePlanet_Turret", 2);
            Assert.True(SaveManager.IsAContinuation(Scenes.IcePlanet_Start));
            Assert.Equal(50, SaveManager.GetTotalCrystals());
        }

        [Fact]
        public void ASaveThatCannotBeWrittenIsLoggedAndTheGameGoesOn()
        {
            StartAtMenu();
            File.Delete(SaveFile);
            Directory.CreateDirectory(SaveFile); // the save file's place is taken
            // Each setter saves, so this save fails and logs an error. The value stays in memory,
            // so the getter still returns 50.
            SaveManager.SetTotalCrystals(50);
            Assert.NotEmpty(Errors);
            Assert.All(Errors, e => Assert.StartsWith("Return catch: Error Save Data", e));
            Errors.Clear();
            Assert.Equal(50, SaveManager.GetTotalCrystals());

            // Once the path is free again, the next setter writes the file and a restart reads 60.
            Directory.Delete(SaveFile);
            SaveManager.SetTotalCrystals(60);
            StartAtMenu(again: true);
            Assert.Equal(60, SaveManager.GetTotalCrystals());
        }

        // ---- the cloud save ----

        [Theory]
        [InlineData(true, 4, 2, 4)]  // signed in, the cloud's is further on: it replaces the local one
        [InlineData(true, 2, 4, 4)]  // signed in, the cloud's is behind: the local one stays
        [InlineData(false, 4, 2, 2)] // not signed in: the local one stays
        public void ANewerCloudSaveReplacesTheLocalOneWhileSignedIn(bool signedIn, int cloudLevel, int localLevel, int level)
        {
            StartAtMenu();
            // While signed in, the setters save both locally and to the cloud; after signing out
            // they save only locally. The cloud then holds cloudLevel and the disk holds
            // localLevel, each with crystals of ten times the level.
            PlayGamesPlatform.Instance.SignInForTest();
            SaveManager.SetCurrentLevel(cloudLevel);
            SaveManager.SetTotalCrystals(cloudLevel * 10); // saved here and in the cloud
            PlayGamesPlatform.Instance.SignOutForTest();
            SaveManager.SetCurrentLevel(localLevel);
            SaveManager.SetTotalCrystals(localLevel * 10); // saved here only

            // Level and crystals move together, so the whole save is either replaced or kept.
            // Cloud 4 against local 2 gives 4, cloud 2 against local 4 keeps 4, and signed out
            // keeps the local 2.
            StartAtMenu(again: true, signedIn);
            Assert.Equal(level, SaveManager.GetCurrentLevel());
            Assert.Equal(level * 10, SaveManager.GetTotalCrystals());
        }

        // ---- the sound settings ----

        [Fact]
        public void TheSoundsToggleMutesTheGameAndIsKeptForTheNextStart()
        {
            StartAtMenu();
            Toggle toggle = EngineHost.FindPath("Canvas/Settings/SoundsToggle").GetComponent<Toggle>();
            // The toggle is off while sounds are enabled, so on means muted.
            Assert.False(toggle.isOn);
            Assert.False(Playing("main_theme").mute);

            // The one toggle mutes both the music and the button click.
            Click("Canvas/Settings/SoundsToggle");
            Assert.True(toggle.isOn);
            Assert.False(GameSettings.IsSoundsEnabled());
            Assert.True(Playing("main_theme").mute);
            Assert.True(Playing("PlatformerButtonsClick").mute);

            // The muted state is read back at the next start and shown on the toggle.
            StartAtMenu(again: true);
            toggle = EngineHost.FindPath("Canvas/Settings/SoundsToggle").GetComponent<Toggle>();
            Assert.True(toggle.isOn);
            Assert.True(Playing("main_theme").mute);

            Click("Canvas/Settings/SoundsToggle");
            Assert.True(GameSettings.IsSoundsEnabled());
            Assert.False(Playing("main_theme").mute);
            Assert.False(Playing("PlatformerButtonsClick").mute);
        }

        [Fact]
        public void TheMusicSwitchMutesOnlyTheMusicAndIsKept()
        {
            StartAtMenu();
            Assert.False(EngineHost.FindPath("Canvas/Settings/MusicToggle").activeSelf, "the music toggle hides itself");

            // Music is switched off in code. The theme is muted, while the click from the Play
            // button afterwards still sounds.
            GameSettings.EnableMusic(false);
            Assert.True(Playing("main_theme").mute);
            Click("Canvas/PlayButton");
            Assert.False(Playing("PlatformerButtonsClick").mute);

            StartAtMenu(again: true);
            Assert.True(Playing("main_theme").mute);
        }

        // ---- clearing the saves ----

        static void SomeProgress()
        {
            // Touches each part of the save that the clear-saves tests check, with the crystals
            // set last.
            SaveManager.SetCurrentLevel(5);
            SaveManager.SetTotalHeals(3);
            SaveManager.UnlockWeapon(AttackType.Shotgun);
            SaveManager.SetComicsDone();
            SaveManager.SetSavedPointOnPlanet("IcePlanet_Turret", 2);
            SaveManager.SetTotalCrystals(50);
        }

        [Fact]
        public void OkOnTheConfirmationPanelClearsTheSavesButKeepsTheCrystals()
        {
            StartAtMenu();
            SomeProgress();
            GameObject back = EngineHost.FindPath("ClearSavesMenu/Back");
            Transform panel = EngineHost.FindPath("ClearSavesMenu/Back/QuitMenuPanel").transform;
            Assert.False(back.activeSelf);

            Click("Canvas/ClearSavesButton");
            Click("Canvas/ClearSavesButton"); // while the panel slides in: not taken
            // After 0.3 s the panel has slid in to a local y of 0.
            EngineHost.Run(0.3f);
            Assert.True(back.activeSelf);
            Assert.Equal(0f, panel.localPosition.y, 3);

            // Ok clears everything checked after the restart except the crystals, which survive
            // the clear.
            Click("ClearSavesMenu/Back/QuitMenuPanel/OkButton");
            EngineHost.Run(0.3f);
            Assert.False(back.activeSelf);

            StartAtMenu(again: true);
            Assert.Equal(1, SaveManager.GetCurrentLevel());
            Assert.Equal(0, SaveManager.GetTotalHeals());
            Assert.False(SaveManager.IsUnlockWeapon(AttackType.Shotgun));
            Assert.False(SaveManager.IsComicsDone());
            Assert.False(SaveManager.IsAContinuation(Scenes.IcePlanet_Start));
            Assert.Equal(50, SaveManager.GetTotalCrystals());
        }

        [Fact]
        public void CancelOnTheConfirmationPanelLeavesTheSaves()
        {
            StartAtMenu();
            SomeProgress();
            Click("Canvas/ClearSavesButton");
            EngineHost.Run(0.3f);
            // Cancel closes the panel and leaves the level and the comics flag as they were.
            Click("ClearSavesMenu/Back/QuitMenuPanel/CancelButton");
            EngineHost.Run(0.3f);
            Assert.False(EngineHost.FindPath("ClearSavesMenu/Back").activeSelf);

            StartAtMenu(again: true);
            Assert.Equal(5, SaveManager.GetCurrentLevel());
            Assert.True(SaveManager.IsComicsDone());
        }

        // ---- keys ----

        [Fact]
        public void TheBackKeyReachesItsListenerOnceAPressInEveryScene()
        {
            // The event is static, so the listener is removed in finally; otherwise it would
            // outlive the test and collect presses in later ones.
            var pressed = new List<KeyCode>();
            Action<KeyCode> listener = pressed.Add;
            KeyListener.OnKeyPressed += listener;
            try
            {
                StartAtMenu();
                // A tenth of a second with no press raises no event.
                EngineHost.Run(0.1f);
                Assert.Empty(pressed);
                EngineHost.PressKey(KeyCode.Escape);
                EngineHost.Run(0.1f);
                Assert.Equal(new[] { KeyCode.Escape }, pressed);

                // After the scene change to the comic, the same listener, added before the menu
                // loaded, still hears Escape.
                Click("Canvas/PlayButton");
                EngineHost.Run(1f);
                Assert.Equal("ComicStoryPart1_8", Scene);
                EngineHost.PressKey(KeyCode.Escape);
                EngineHost.Run(0.1f);
                Assert.Equal(new[] { KeyCode.Escape, KeyCode.Escape }, pressed);
            }
            finally
            {
                KeyListener.OnKeyPressed -= listener;
            }
        }

        // ---- the popup's blocker ----

        [Fact]
        public void ThePopupsBlockerTellsItsListenersTheCanvasIsLockedOnlyWhileItIsOn()
        {
            var locked = new List<bool>();
            CanvasBlocker.Callback listener = locked.Add;
            CanvasBlocker.OnCanvasLocked += listener;
            try
            {
                StartAtMenu();
                GameObject blocker = new GameObject("Blocker");
                // The component reports on each change of its object's active state: true when
                // added to an active object, false on deactivation, and true again on
                // reactivation.
                blocker.AddComponent<CanvasBlocker>();
                blocker.SetActive(false);
                blocker.SetActive(true);
                Assert.Equal(new[] { true, false, true }, locked);
            }
            finally
            {
                CanvasBlocker.OnCanvasLocked -= listener;
            }
        }
    }
}
