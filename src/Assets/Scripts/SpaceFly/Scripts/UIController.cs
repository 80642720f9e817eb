// The game's own code (written for the port from its callers, BomberWreckBehaviour and StationHandler): the HUD of the
// space levels (flight and station defence). It tells whether the game is paused (the game's PauseManager, as
// PlatformerUI does on the planets) and shows the health bar of a boss: ShowHealthProgressBar opens the bar full and
// hands back the callback that the boss calls with its health left; the bar hides when that reaches 0.
using System;
using FenveFen;
using UnityEngine;
using UnityEngine.UI;

public class UIController : MonoBehaviour
{
    public static UIController Instance { get; private set; }

    [SerializeField] private Slider healthProgressBar;

    public bool isGamePaused
    {
        get { return PauseManager.Instance && PauseManager.Instance.IsPaused(); }
    }

    private void Awake()
    {
        Instance = this;
        healthProgressBar.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    public Action<int> ShowHealthProgressBar(int maxHealth)
    {
        healthProgressBar.gameObject.SetActive(true);
        healthProgressBar.value = 1f;

        return currentHealth =>
        {
            healthProgressBar.value = maxHealth > 0 ? Mathf.Clamp01((float)currentHealth / maxHealth) : 0f;
            if (currentHealth <= 0)
            {
                healthProgressBar.gameObject.SetActive(false);
            }
        };
    }
}
