/*
 * Sets up an end panel whose heading starts as the localized defeat text in red. SetReadyFillTable
 * plays the victory particle and lightning effects.
 */
using UnityEngine;
using UnityEngine.UI;

namespace prirotia
{
    public class TableEndPanel : MonoBehaviour
    {
        [SerializeField] private ParticleSystem victoryParticle;
        [SerializeField] private ParticleSystem victoryLightning;
        [SerializeField] private AudioClip soundOnVictory;
        [SerializeField] private AudioClip soundLightnings;
        [SerializeField] private Text headText;

        private void Awake()
        {
            headText.text = LocalizationManager.GetString("defeat");
            // RGBA (206, 69, 45, 255) is an opaque red.
            headText.color = new Color32(206, 69, 45, 255);
        }

        public void SetReadyFillTable()
        {
            victoryParticle.Play();
            victoryLightning.Play();
        }
    }
}
