/*
 * Plays a click sound and a short vibration whenever the Button, or failing that the Toggle, on
 * the same object is used.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonClickSound : MonoBehaviour
{
    private string ClickSound = "PlatformerButtonsClick";

    /// <summary>
    /// This field hides the inherited Behaviour.enabled, so clearing it mutes clicks while the
    /// script itself stays active.
    /// </summary>
    [HideInInspector]
    public bool enabled = true;

    void Awake()
    {
        var button = GetComponent<Button>();
        // A Button takes priority; the Toggle is looked up only when no Button is found, and with
        // neither no listener is added.
        if (button)
        {
            button.onClick.AddListener(PlayOnClick);
        }
        else
        {
            var toggle = GetComponent<Toggle>();
            if (toggle)
            {
                toggle.onValueChanged.AddListener(delegate { PlayOnClick(); });
            }
        }
    }

    private void PlayOnClick()
    {
        if (enabled)
        {
            AudioController.PlaySound(ClickSound, AudioController.StreamGroup.FX);
            Vibration.Vibrate(10L);
        }
    }
}
