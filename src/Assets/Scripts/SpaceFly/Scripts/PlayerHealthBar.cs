/*
 * Shows normalized health as an Image fill amount clamped to the range 0–1.
 */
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
