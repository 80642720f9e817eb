/*
 * A scene singleton that reports the pause state from PauseManager and shows a health slider,
 * which stays hidden until ShowHealthProgressBar is called.
 */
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
        // The reference is cleared only if it still points to this instance.
        if (Instance == this) Instance = null;
    }

    public Action<int> ShowHealthProgressBar(int maxHealth)
    {
        healthProgressBar.gameObject.SetActive(true);
        healthProgressBar.value = 1f;

        // The returned updater keeps maxHealth. With a max of 200, a current value of 50 sets
        // 0.25. A value at or below 0 hides the slider, and a max of 0 sets the slider to 0.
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
