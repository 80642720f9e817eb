/*
 * Represents one row of the results table, found by its keyName. Setting an icon, an amount or a
 * time activates the row. Amounts and times count up from zero over roughly two seconds in a
 * coroutine and then settle on the exact value, while value keeps a plain text copy for filtering.
 */
using Platformer;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Platformer.UI
{
    public class TableOfResultsElement : MonoBehaviour
    {
        [SerializeField]
        private Image icon;
        [SerializeField]
        private Text textAmount;
        public string keyName;
        public string value;

        public void ShowEmpty()
        {
            gameObject.SetActive(true);
        }

        public void SetIcon(Sprite sprite)
        {
            ShowEmpty();
            icon.sprite = sprite;
        }

        public void SetAmount(int amount)
        {
            value = amount.ToString();
            ShowEmpty();
            StartCoroutine(FillValue(amount));
        }

        public void SetTime(int min, int sec)
        {
            // Stored unpadded, so 3 min 5 s is kept as "3:5" while the row displays "03:05".
            value = min.ToString() + ":" + sec.ToString();
            ShowEmpty();
            StartCoroutine(FillTime(min, sec));
        }

        /// <summary>
        /// Используется для получения текстового значения для фильтрации
        /// </summary>
        /// <returns></returns>
        public string GetTextValue()
        {
            return value;
        }

        IEnumerator FillValue(int amount)
        {
            value = amount.ToString();
            // The step is fixed from the first frame's deltaTime: an amount of 100 at 0.02 s per
            // frame gives a step of 1, about 100 frames or 2 s. Zero or negative amounts skip the
            // loop and show the value at once.
            float delta = amount * (Time.deltaTime/2f);
            float i = 0;
            while(delta > 0 && i <= amount)
            {
                yield return null;
                textAmount.text = i.ToString("#");
                i += delta;
            }

            textAmount.text = amount.ToString();
        }

        IEnumerator FillTime(int min, int sec)
        {
            float deltaSec = sec * (Time.deltaTime / 2f);
            float deltaMin = min * (Time.deltaTime / 2f);
            float seconds = 0;
            float minutes = 0;
            // Both parts grow in step and reach their targets together; when sec is 0 the loop is
            // skipped and the final time is written directly.
            while (seconds < sec)
            {
                yield return null;
                textAmount.text = string.Format("{0:00}:{1:00}", minutes, seconds);
                seconds += deltaSec;
                minutes += deltaMin;
            }

            textAmount.text = string.Format("{0:00}:{1:00}", min, sec);
        }
    }
}
