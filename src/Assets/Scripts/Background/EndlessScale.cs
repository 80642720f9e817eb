/*
 * Pulses the scale up and down between minimalScale and maximumScale, skipping frames while
 * inactive or while an assigned renderer is off-screen.
 */
using UnityEngine;

namespace Platformer.Background
{
    public class EndlessScale : MonoBehaviour
    {
        #region Fields      
        public bool isActive = true;
        public float minimalScale = 0.1f;
        public float maximumScale = 1f;
        public float speed = 1f;

        public SpriteRenderer mainRendere;

        #endregion

        #region HERO

        private void Update()
        {
            if ((mainRendere && !mainRendere.isVisible) ||
                !isActive)
                return;

            // Reverses only after x passes a bound, so it can overshoot by one frame's step: at
            // 1.02 with speed 1 and a maximum of 1, speed turns to -1.
            if ((speed < 0f && transform.localScale.x < minimalScale) || (speed > 0f && transform.localScale.x > maximumScale))
                speed *= -1;

            // Adds the same amount to each axis, so any difference between the axes is kept.
            transform.localScale += Vector3.one * (Time.deltaTime * speed);
        }
        #endregion
    }
}
