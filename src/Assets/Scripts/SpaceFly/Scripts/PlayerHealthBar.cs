// The game's own code (written for the port from its callers, SpaceShipController and StationHandler): the health bar of
// the player's ship in the flight level and of the station in the shooter. SetHealth takes the health left as a part of
// the maximum (0..1) and shows it as the fill of the bar's image.
using UnityEngine;
using UnityEngine.UI;

public class PlayerHealthBar : MonoBehaviour
{
    [SerializeField] private Image healthFillImage;

    public void SetHealth(float normalized)
    {
        healthFillImage.fillAmount = Mathf.Clamp01(normalized);
    }
}
