/*
 * Runs a timed cooldown overlay on a panel. StartCooldown restarts a coroutine that fills
 * cooldownImage and grows it over the delay in unscaled time, and IsCooldownNow reports whether
 * that coroutine is still running.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Platformer.UI
{
    public class PanelCooldown : MonoBehaviour
    {
        [SerializeField]
        private Image cooldownImage;
        private bool isCooldownNow;
        private Coroutine cooldownAction;

        public bool IsCooldownNow
        {
            get
            {
                // If no coroutine handle is held, a set flag is treated as stale and cleared.
                if (isCooldownNow && cooldownAction == null)
                {
                    isCooldownNow = false;
                }

                return isCooldownNow;
            }
        }

        private void SetDefaultParams()
        {
            DG.Tweening.DOTween.Kill(cooldownImage);
            cooldownImage.fillAmount = 0;
            Color color = Color.white;
            color.a = 0.6f;
            cooldownImage.color = color;

            DG.Tweening.DOTween.Kill(cooldownImage.rectTransform);
            cooldownImage.rectTransform.localScale = Vector3.one;
        }

        private void OnDisable()
        {
            // Disabling the object ends any cooldown at once and restores the image.
            isCooldownNow = false;

            if (cooldownAction != null)
            {
                StopCoroutine(cooldownAction);
                cooldownAction = null;
            }

            SetDefaultParams();
        }

        public void StartCooldown(float delay)
        {
            if (cooldownAction != null)
            {
                StopCoroutine(cooldownAction);
            }

            isCooldownNow = true;
            cooldownAction = StartCoroutine(CooldownAction(delay));
        }

        private IEnumerator CooldownAction(float delay)
        {
            float maxDelay = delay;

            while (delay > 0)
            {
                // Resets tweens, colour and scale every frame before applying progress, so each
                // frame starts from the default state.
                SetDefaultParams();

                delay -= Time.unscaledDeltaTime;
                // Example: with a delay of 2 s, after 1 s the fill is 0.5 and the scale 1.0; the
                // scale runs from 0.5 to 1.5. Unscaled time keeps the cooldown running while
                // timeScale is 0.
                cooldownImage.fillAmount = (maxDelay - delay) / maxDelay;
                cooldownImage.rectTransform.localScale = (0.5f + cooldownImage.fillAmount) * Vector3.one;

                yield return null;
            }

            isCooldownNow = false;
            cooldownAction = null;
            SetDefaultParams();
        }
    }
}
