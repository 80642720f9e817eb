/*
 * Switches a SpriteRenderer on this object between its starting sprite and toggleSprite every
 * delayToggle seconds. Without toggleSprite, it switches between fully transparent and white
 * instead. Timing is only checked while the renderer is visible.
 */
using UnityEngine;

namespace Platformer.Background
{
    public class EndlessToggleSprite : MonoBehaviour
    {

        #region Fields
        public Sprite toggleSprite;
        private SpriteRenderer mainRenderer;

        private Sprite mainSprite;
        private float nextTimeTogle;
        #endregion

        public float delayToggle = 1f;
        private bool isMainSprite = true;

        #region HERO
        private void Awake()
        {
            mainRenderer = GetComponent<SpriteRenderer>();
            mainSprite = mainRenderer.sprite;
        }

        private void Update()
        {
            if (!mainRenderer.isVisible)
                return;

            // nextTimeTogle starts at 0, so the first visible frame toggles at once. After time
            // off-screen, the overdue toggle also fires immediately, and then the delay restarts.
            if (nextTimeTogle < Time.time)
                ToggleSprite();

        }
        #endregion

        #region Logic
        private void ToggleSprite()
        {
            if (isMainSprite)
            {
                // Color.clear hides the sprite; the restore below sets white, not the renderer's
                // earlier color.
                if (toggleSprite)
                    mainRenderer.sprite = toggleSprite;
                else
                    mainRenderer.color = Color.clear;
            }
            else
            {
                if (toggleSprite)
                    mainRenderer.sprite = mainSprite;
                else
                    mainRenderer.color = Color.white;
            }

            isMainSprite = !isMainSprite;
            nextTimeTogle = Time.time + delayToggle;
        }
        #endregion

    }
}
