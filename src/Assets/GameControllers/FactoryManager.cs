/*
 * Keeps the saved crystal total and animates a displayed count toward it over several frames.
 * totalCrystals is a static property that always saves through SaveManager on set. In PlayerPrefs
 * mode the getter returns a static field plus EXTRA_CRYSTALS, and the setter stores the value
 * minus that offset. Every change goes through UpdateTotalCrystals, which computes a per-frame
 * step and starts UpdateCrystalsCourotine only if none is running. The coroutine moves
 * shownCrystalsAmount toward the total, refreshes GUIManager, and then asks GameManager to recheck
 * whether the next planet can be opened.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

namespace SpaceMap
{
    public class FactoryManager : MonoBehaviour
    {
        /// <summary>
        /// Offset between the stored field and the reported total in PlayerPrefs mode: setting 10
        /// stores 7 in the field, and reading returns 10.
        /// </summary>
        private const int EXTRA_CRYSTALS = 3;

        private static int totalCrystalsField;
        public static int totalCrystals
        {
            get
            {
                if (SaveManager.IsUsePlayerPrefs())       // as 1 level has been already completed
                    return totalCrystalsField + EXTRA_CRYSTALS;

                return SaveManager.GetTotalCrystals();
            }
            set
            {
                if (SaveManager.IsUsePlayerPrefs())       // as 1 level has been already completed
                    totalCrystalsField = value - EXTRA_CRYSTALS;

                SaveManager.SetTotalCrystals(value);
            }
        }

        private bool isDebug = false;
        private int shownCrystalsAmount = 0;
        private float deltaToTargetAmount;


        IEnumerator Start()
        {
            yield return new WaitForEndOfFrame();
            totalCrystals = SaveManager.GetTotalCrystals();
            if (totalCrystals == shownCrystalsAmount) shownCrystalsAmount = 0;
            // When both the loaded total and the shown amount are 0, this only pushes 0 to the
            // GUI.
            UpdateTotalCrystals();
        }

        Coroutine changeAmountCoroutine = null;
        public void SetCrystalAmount(int amount)
        {
            totalCrystals = amount;
            UpdateTotalCrystals();
        }

        public void AddCrystalAmount(int amount)
        {
            DebugLog("AddCrystalAmount + " + amount);

            totalCrystals += amount;
            UpdateTotalCrystals();

            // The signed amount is reported, so it is negative when crystals are spent.
            TableOfResults.ReportAddCrystalsAchivments(amount);
        }

        void UpdateTotalCrystals()
        {
            // Equal values only refresh the label; no step or coroutine is started.
            if (totalCrystals == shownCrystalsAmount)
            {
                GUIManager.Instance.SetTotalCrystals(shownCrystalsAmount);
                return;
            }
            // A zero deltaTime, as under a zero timeScale, would give a zero step, so the step is
            // deferred until a frame with non-zero deltaTime.
            if (Time.deltaTime == 0) StartCoroutine(SetDeltaToTarget());
            else SetDeltaToTargetAmount();

            // Only one counting coroutine runs at a time. A later call just recomputes the step,
            // and the running loop picks up the new target because it reads totalCrystals every
            // frame.
            if (changeAmountCoroutine == null) changeAmountCoroutine = StartCoroutine(UpdateCrystalsCourotine());
        }

        IEnumerator SetDeltaToTarget()
        {
            while(Time.deltaTime == 0) yield return null;
            SetDeltaToTargetAmount();
        }

        void SetDeltaToTargetAmount()
        {
            // The step is the gap times deltaTime, so at a steady frame rate the count closes the
            // gap in about one second. For example, a gap of 60 with deltaTime 0.02 gives 1.2 per
            // frame, about 50 frames.
            deltaToTargetAmount = Mathf.Abs(((float)totalCrystals - (float)shownCrystalsAmount) * Time.deltaTime);

            DebugLog("SetDeltaToTargetAmount() - deltaToTargetAmount = " + deltaToTargetAmount);

            // The counter visual is skipped while the results window is open; the second argument
            // tells whether the amount is rising.
            if (!TableOfResults.Instance.IsResultWidowOpen)
            {
                GUIManager.Instance.EnableCrystalVisual(true, totalCrystals > shownCrystalsAmount);
                DebugLog("SetDeltaToTargetAmount() - EnableCrystalVisual = true");
            }
        }

        IEnumerator UpdateCrystalsCourotine()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            SetDeltaToTargetAmount();

            GUIManager guiManager = GUIManager.Instance;

            float currCrystalsFloat = shownCrystalsAmount;
            int currCrystalsInt = shownCrystalsAmount;

            float timeOut = Time.time + 4;
            while (shownCrystalsAmount != totalCrystals)
            {
                yield return null;

                // A float accumulator keeps sub-1 steps from being lost; the int cast drops the
                // fraction, so 4.8 shows as 4.
                currCrystalsFloat = Mathf.MoveTowards(currCrystalsFloat, totalCrystals, deltaToTargetAmount);

                currCrystalsInt = (int)currCrystalsFloat;
                if (currCrystalsInt != shownCrystalsAmount)
                {
                    shownCrystalsAmount = currCrystalsInt;
                    guiManager.SetTotalCrystals(shownCrystalsAmount);
                }

                // Hard cap of 4 seconds measured from when the loop starts.
                if (Time.time > timeOut)
                    break;                                  // add this so that the Crystals never get stuck in the middle
            }

            // Snaps to the exact total after the loop ends or times out.
            shownCrystalsAmount = totalCrystals;
            guiManager.SetTotalCrystals(shownCrystalsAmount);
            changeAmountCoroutine = null;

            DebugLog("UpdateCrystalsCourotine() - EnableCrystalVisual = false");

            // The second argument reports whether the last computed step was positive.
            GUIManager.Instance.EnableCrystalVisual(false, deltaToTargetAmount > 0);
            GameManager.Instance.CheckCanMoveNextPlanet();
        }

        private void DebugLog(string log)
        {
            if (isDebug) Debug.Log("FacoryManager-> " + log);
        }
    }
}
