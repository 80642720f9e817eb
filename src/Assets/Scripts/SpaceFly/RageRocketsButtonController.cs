/*
 * Drives the rage-rocket button. It fires rockets through the ship controller in the flight game
 * or through the station's launcher in the shooter game, then locks the button while an overlay
 * image drains over the cooldown. The same lockout also runs at Start, so the button first becomes
 * usable only after one cooldown.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace SpaceFly
{
    public class RageRocketsButtonController : MonoBehaviour
    {
        [SerializeField]
        private Enums.SpaceGameType spaceGameType;

        [SerializeField]
        private Image blockFiller;

        private Button _button;

        private float _rocketBonusActivationDelay = 7f;

        private void Awake()
        {
            _button = GetComponent<Button>();
        }

        private void Start()
        {
            DisableRocketsButton(_rocketBonusActivationDelay);
        }

        public void ActivateRockets()
        {
            // Only FLIGHT and SHOOTER are handled; any other game type fires nothing and leaves
            // the button as it is.
            switch (spaceGameType)
            {
                case Enums.SpaceGameType.FLIGHT:
                    SpaceShipController.Instance.ActivateRageRockets();
                    DisableRocketsButton(_rocketBonusActivationDelay);
                    break;
                case Enums.SpaceGameType.SHOOTER:
                    SpaceShooter.StationHandler.instance.GetComponent<RageRocketsLauncher>().LaunchRageRockets();
                    DisableRocketsButton(_rocketBonusActivationDelay);
                    break;
            }
        }

        private void DisableRocketsButton(float delay)
        {
            blockFiller.fillAmount = 1f;
            StartCoroutine(AnimateBlockFiller());
            _button.interactable = false;
        }

        private IEnumerator AnimateBlockFiller()
        {
            float t = 0f;
            // The drain time comes from the field: with 7 seconds, t grows by deltaTime/7 each
            // frame, so the fill is 0.5 after 3.5 s; the final assignment clears any overshoot
            // below zero.
            float rate = 1f / _rocketBonusActivationDelay;

            while (t < 1f)
            {
                t += Time.deltaTime * rate;
                blockFiller.fillAmount = (1f - t);
                yield return 0;
            }

            blockFiller.fillAmount = 0f;
            _button.interactable = true;
        }
    }
}
