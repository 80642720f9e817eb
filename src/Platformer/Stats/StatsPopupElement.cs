/*
 * Shows a floating text with a given colour and animates it in local space each frame on one of
 * two coroutine paths. Each path ends by returning the element to the position it had in Awake and
 * deactivating it, so IsNowAlive then reports it as free to show again from the same spot.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Platformer.Stats
{
    [RequireComponent(typeof(Text))]
    public class StatsPopupElement : MonoBehaviour
    {
        public float maxHeight;
        public bool isRandomTrajectory;

        private Text textField;

        private Vector3 defaultPosition;

        private void Awake()
        {
            textField = GetComponent<Text>();
            defaultPosition = transform.localPosition;
        }

        public void Activate(string text, Color textColor, bool isCritical)
        {
            if (isCritical)
            {
                // Critical popups also get a one-second DOTween punch of the scale, running
                // alongside the normal movement.
                transform.DOPunchScale(Vector3.one * 1.3f, 1, 1, 1);
            }
            Activate(text, textColor);
        }

        public void Activate(string text, Color textColor)
        {
            gameObject.SetActive(true);
            textField.text = text;
            textField.color = textColor;
            // isRandomTrajectory picks the one-second sinking drift; otherwise the text rises
            // until it reaches maxHeight.
            if (isRandomTrajectory)
            {
                StartCoroutine(RandomPopup());
            }
            else
            {
                StartCoroutine(MovePopup());
            }
        }

        public bool IsNowAlive()
        {
            return gameObject.activeSelf;
        }

        private IEnumerator MovePopupCritical()
        {
            while (transform.localPosition.y < maxHeight)
            {
                transform.localPosition += Vector3.up * (Time.deltaTime * 80);
                yield return null;
            }

            transform.localPosition = defaultPosition;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Rises 80 units per second and drifts sideways up to 45 per second, in a random direction
        /// chosen once; if the start is already at or above maxHeight it resets at once.
        /// </summary>
        private IEnumerator MovePopup()
        {
            float randomMultiplier = UnityEngine.Random.Range(-1f, 1f);

            while (transform.localPosition.y < maxHeight)
            {
                transform.localPosition += Vector3.right * (45 * randomMultiplier * Time.deltaTime)
                                           + Vector3.up * (Time.deltaTime * 80);
                yield return null;
            }

            transform.localPosition = defaultPosition;

            gameObject.SetActive(false);
        }

        /// <summary>
        /// Runs for one second regardless of maxHeight, sinking 30 units per second with a sideways
        /// drift of up to 35.
        /// </summary>
        private IEnumerator RandomPopup()
        {
            float duration = 0;
            float randomMultiplier = UnityEngine.Random.Range(-1f, 1f);

            while (duration < 1)
            {
                transform.localPosition += Vector3.right * (35 * randomMultiplier * Time.deltaTime)
                                           + Vector3.up * (Time.deltaTime * -30);
                duration += Time.deltaTime;
                yield return null;
            }

            transform.localPosition = defaultPosition;

            gameObject.SetActive(false);
        }
    }
}
