/*
 * Lights a row of arrow sprites between two planets to show progress. filledCells counts lit
 * arrows from the start of All. FillSetup lights them at once and starts IndicatePath, which moves
 * a single highlight across the unlit remainder every half second. MoveToNextPlanet advances game
 * progress, lights the new count one arrow at a time, moves the station and, at the asteroid
 * states, opens the matching belt.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceMap
{
    public class BetweenPlanetLine : MonoBehaviour
    {
        public Sprite lightlyArrow;
        public List<SpriteRenderer> All;
        public int filledCells = 0;


        /// <summary>
        /// Index of the arrow carrying the moving highlight; kept at or above filledCells.
        /// </summary>
        private int iterLightly;
        /// <summary>
        /// Captured from All[0] in FillSetup before any arrow is lit, so FillSetup has to run
        /// before IndicatePath uses it.
        /// </summary>
        private Sprite unlitArrow;


        private void IndicatePath()
        {
            if (filledCells < All.Count)
            {
                // Example with five arrows and two filled: the highlight steps 2, 3, 4 and wraps
                // back to 2; arrows below filledCells keep their lit sprite.
                if (iterLightly >= filledCells) All[iterLightly].sprite = unlitArrow;
                iterLightly++;
                if (iterLightly == All.Count || iterLightly < filledCells)
                {
                    iterLightly = filledCells;
                }
                All[iterLightly].sprite = lightlyArrow;
            }
            else
            {
                // Once every arrow is lit, the repeating call removes itself, which also covers
                // FillAll and FillToCoroutine.
                CancelInvoke("IndicatePath");
            }
        }

        //--------------------- Public methods
        public void MoveToNextPlanet()
        {
            MapManager map = GameManager.Instance.MapManager;

            GameManager manager = GameManager.Instance;
            manager.OpenNewPlanet();

            int numOfFilled = map.GetCurrentProgressFill();
            // A fill of zero is shown as a full line; the sound plays only if it is not already
            // playing.
            if (numOfFilled == 0)
            {
                if (!AudioController.IsSoundPlaying("cf-1")) AudioController.PlaySound("cf-1", AudioController.StreamGroup.FX, 1f, false, 1f);

                numOfFilled = All.Count;
            }

            StartCoroutine(FillToCoroutine(numOfFilled));
            map.Station.MoveToNextPlanet((int)manager.State, false);

            if (manager.State == ProgresStates.Asteroid_1_start)
            {
                map.AllAsteroidsBelt[0].Open();
                // Passing null stands in for a tap on the newly opened belt.
                map.AllAsteroidsBelt[0].OnPointerClick(null);
            }
            else if (manager.State == ProgresStates.Asteroid_2_start)
            {
                map.AllAsteroidsBelt[1].Open();
                map.AllAsteroidsBelt[1].OnPointerClick(null);
            }
        }

        public void FillSetup(int numOfFilled)
        {
            unlitArrow = All[0].sprite;
            for (int i = 0; i < numOfFilled; i++)
            {
                SetAlphaOne(All[i]);
            }
            iterLightly = filledCells = numOfFilled;
            if (filledCells < All.Count)
            {

                InvokeRepeating("IndicatePath", 1f, 0.5f);
            }
        }

        public void FillAll()
        {
            if (filledCells == All.Count)
            {
                return;
            }
            foreach (var item in All)
            {
                SetAlphaOne(item);
            }
            filledCells = All.Count;
        }

        public int TotalCells
        {
            get
            {
                return All.Count;
            }
        }

        private void SetAlphaOne(SpriteRenderer renderer)
        {
            renderer.sprite = lightlyArrow;
        }

        IEnumerator FillToCoroutine(int count)
        {
            // Set before the animation so IndicatePath stops sweeping over arrows that are about
            // to light.
            filledCells = count;
            for (int i = 0; i < count; i++)
            {
                SetAlphaOne(All[i]);
                yield return new WaitForSeconds(.15f);
            }
        }

        IEnumerator FillAllCoroutine()
        {
            filledCells = All.Count;
            for (int i = 0; i < All.Count; i++)
            {
                SetAlphaOne(All[i]);
                yield return new WaitForSeconds(.15f);
            }
        }

        /// <summary>
        /// Lights count arrows from startIndex without changing filledCells; startIndex plus count
        /// must stay within All.
        /// </summary>
        IEnumerator FillFromCoroutine(int startIndex, int count)
        {
            for (int i = 0; i < count; i++)
            {
                SetAlphaOne(All[startIndex]);
                startIndex++;
                yield return new WaitForSeconds(.15f);
            }
        }

    }
}
