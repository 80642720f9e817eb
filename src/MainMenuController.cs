/*
 * Main menu actions: starts the main theme on Start, opens the comic intro or the space map
 * depending on saved progress, and resets saves to their defaults.
 */
using FenveFen;
using UnityEngine;

public class MainMenuController : MonoBehaviour
{
    private const string MainMusic = "main_theme";

    private void Start()
    {
        PlayMainSound();
    }

    public static void PlayMainSound()
    {
        AudioController.PlayMusic(MainMusic);
    }

    public void Play()
    {
        // The comic intro plays until the save marks it done; after that Play goes straight to the
        // space map.
        Scenes next = SaveManager.IsComicsDone() ? Scenes.SpaceMapNew : Scenes.ComicStoryPart1_8;
        SceneLoader.Instance.SwitchToScene(next, SceneLoader.TransitionMethod.Tween, 0.5f);
    }

    public void ClearSaves()
    {
        SaveManager.CreateDefaultSaveInfo();
        SaveManager.SaveData();
    }
}
