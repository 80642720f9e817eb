/*
 * Per-planet indicators. It tints the attack and crystal icons to mark the active menu, fills the
 * crystal gauge, and switches the mining indicator and the attack overlay.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SpaceMap
{
    public class PlanetUIIndicators : MonoBehaviour
    {
        public GameObject crystalsIndicatorObject;

        public Image attackIcon;
        public Image crystalAmountIndicator;
        public Image crystalIcon;

        public GameObject fadeImageAttack;

        /// <summary>
        /// Attack mode tints the attack icon orange-red and the crystal icon white. SetCrystalsMenu
        /// does the reverse, in green.
        /// </summary>
        public void SetAttackMenu()
        {
            crystalIcon.color = Color.white;
            attackIcon.color = new Color32(255, 95, 57, 255);
        }

        public void SetCrystalsMenu()
        {
            crystalIcon.color = new Color32(158, 255, 174, 255);
            attackIcon.color = Color.white;
        }

        public void SetDefault()
        {
            crystalIcon.color = Color.white;
            attackIcon.color = Color.white;
        }

        /// <summary>
        /// Unity clamps fillAmount to 0–1, so 0.5 shows half the gauge.
        /// </summary>
        public void SetAmountCrystals(float percentFill)
        {
            crystalAmountIndicator.fillAmount = percentFill;
        }

        public void SetActiveCrystalMining(bool isActive)
        {
            crystalsIndicatorObject.SetActive(isActive);
        }

        public void SetActiveAttackEffect(bool isActive)
        {
            fadeImageAttack.SetActive(isActive);
        }

        public void OpenPlanet()
        {
            gameObject.SetActive(true);
        }
    }
}
