/*
 * Turns a set of lamp sprites on and off by swapping each renderer's sprite with a stored one, or
 * its color when no sprite is given. Each swap puts the renderer's previous value into the
 * element, so the next swap restores it. The inherited timer calls BlinkingContent, which flickers
 * the lamps while the first element is visible. ToggleLampAndLight(bool) lets other code set a
 * state directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Platformer.Background
{
    public class LightBlinking : BlinkingCore
    {
        #region Fields
        public List<LightBlinkingElement> elements = new List<LightBlinkingElement>();
        [SerializeField]
        private bool isTurnedOn = true;
        #endregion


        #region HERO
        #endregion
        #region Logic
        /// <summary>
        /// Does nothing when the lamps are already in the requested state.
        /// </summary>
        public void ToggleLampAndLight(bool isActive)
        {
            if (isTurnedOn != isActive)
                ToggleLampAndLight();
        }

        public void ToggleLampAndLight()
        {
            isTurnedOn = !isTurnedOn;

            foreach (var element in elements)
                ToggleEnableLight(element.renderer, ref element.toggleSprite, ref element.toggleColor);
        }

        /// <summary>
        /// Three toggles leave the lamps opposite to where they began: starting on, they go off,
        /// back on after 0.1 s, then off after 0.2 s more.
        /// </summary>
        private IEnumerator BlinkingCoroutine()
        {
            ToggleLampAndLight();
            yield return new WaitForSeconds(0.1f);
            ToggleLampAndLight();
            yield return new WaitForSeconds(0.2f);
            ToggleLampAndLight();
        }

        private void ToggleEnableLight(SpriteRenderer _Renderer, ref Sprite _Sprite, ref Color _Color)
        {
            if (!_Renderer)
                return;

            if (_Sprite)
            {
                Sprite temp = _Renderer.sprite;
                _Renderer.sprite = _Sprite;
                _Sprite = temp;
            }
            else
            {
                Color temp = _Renderer.color;
                _Renderer.color = _Color;
                _Color = temp;
            }
        }

        protected override void BlinkingContent()
        {
            StartCoroutine(BlinkingCoroutine());
        }

        /// <summary>
        /// Only the first element's visibility gates blinking, so the list needs at least one
        /// element.
        /// </summary>
        protected override bool IsActive()
        {
            return elements[0].renderer.isVisible;
        }

        #endregion

        [System.Serializable]
        public class LightBlinkingElement
        {
            public SpriteRenderer renderer;
            public Sprite toggleSprite;
            public Color toggleColor;
        }
    }
}
