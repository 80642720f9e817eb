/*
 * Expands and collapses a grid of ILootComponent children by animating GridLayoutGroup spacing
 * between zero and minus the cell size, where cells overlap. While the list is expanded, a touch
 * on a free area of PlatformerUI hides it; after collapsing, UpdateListElems leaves only the
 * selected element active. Show and hide run as coroutines whose handles are kept, so ToggleList
 * can reverse one midway. timeNextSelect blocks toggling until a selection pass has run, and for
 * one second after each pass.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Platformer.UI
{
    [RequireComponent(typeof(GridLayoutGroup))]
    public class PanelListControll : MonoBehaviour
    {
        [SerializeField]
        private AudioClip pickUpSound;

        private GridLayoutGroup layoutGroup;
        private bool isShowedList;
        private ILootComponent[] listElements;
        private Coroutine showListCorotine;
        private Coroutine hideListCorotine;
        /// <summary>
        /// MaxValue keeps ToggleList inert until SetSelectedOnly first runs.
        /// </summary>
        private float timeNextSelect = float.MaxValue;

        private void Awake()
        {
            layoutGroup = GetComponent<GridLayoutGroup>();
            listElements = GetComponentsInChildren<ILootComponent>();
            Invoke("UpdateListElems", 0.5f);
        }

        public void TryOpenList()
        {
            if (!isShowedList)
            {
                if (showListCorotine != null)
                {
                    // A show already in progress is left alone.
                    return;
                }

                AudioController.PlaySound("PlatformerButtonsClick");
                showListCorotine = StartCoroutine(ShowListCorotine());
            }
        }

        public void TryHideList()
        {
            if (isShowedList)
            {
                if (showListCorotine != null)
                {
                    StopCoroutine(showListCorotine);
                }

                hideListCorotine = StartCoroutine(HideListCorotine());
            }
        }

        public void ToggleList()
        {
            if (timeNextSelect > Time.time)
            {
                return;
            }

            if (isShowedList)
            {
                // A hide in progress is reversed into a show, without playing the pick-up sound.
                if (hideListCorotine != null)
                {
                    StopCoroutine(hideListCorotine);
                    hideListCorotine = null;
                    showListCorotine = StartCoroutine(ShowListCorotine());
                    return;
                }

                PlayPickUpSound();
                hideListCorotine = StartCoroutine(HideListCorotine());
            }
            else
            {
                // Likewise, a show in progress is reversed into a hide.
                if (showListCorotine != null)
                {
                    StopCoroutine(showListCorotine);
                    showListCorotine = null;
                    hideListCorotine = StartCoroutine(HideListCorotine());
                    return;
                }

                AudioController.PlaySound("PlatformerButtonsClick");
                showListCorotine = StartCoroutine(ShowListCorotine());
            }
        }

        public void PlayPickUpSound()
        {
            AudioPlatformer.Instance.PlaySoundShort(pickUpSound, AudioPlatformer.AudioGroups.Effect);
        }

        public void UpdateListElems()
        {
            int availableCount = 0;

            foreach (var component in listElements)
            {
                if (component.IsCanNowUsed())
                {
                    availableCount++;

                    // Counting stops at two; one or more usable elements lead to the same
                    // selection pass, while zero defers it to WaitSelectedItem.
                    if (availableCount > 1)
                    {
                        break;
                    }
                }
            }

            switch (availableCount)
            {
                case 0:
                    StartCoroutine(WaitSelectedItem());
                    break;
                case 1:
                default:
                    SetSelectedOnly();
                    break;
            }
        }

        public ILootComponent GetElementByName(string name)
        {
            // Returns the first element whose GetLootName matches exactly, or null when none does.
            foreach (var element in listElements)
            {
                if (element.GetLootName() == name)
                {
                    return element;
                }
            }

            return null;
        }

        private IEnumerator HideListCorotine()
        {
            // Once a hide starts, free-area touches stop calling TryHideList.
            PlatformerUI.Instance.OnTouchFreeArea -= TryHideList;
            // Spacing drops by 200 units per second of unscaled time, so a 100-unit cell collapses
            // in about half a second; the spacing then snaps exactly to -cellSize.
            var limit = -layoutGroup.cellSize.x;

            while (layoutGroup.spacing.x > limit)
            {
                yield return null;
                layoutGroup.spacing -= Vector2.one * (Time.unscaledDeltaTime * 200);
            }

            layoutGroup.spacing = -layoutGroup.cellSize;
            UpdateListElems();
            isShowedList = false;
            hideListCorotine = null;
        }

        private IEnumerator ShowListCorotine()
        {
            // Subscribes to free-area touches and activates every usable element before widening;
            // spacing then grows to zero at the same rate.
            PlatformerUI.Instance.OnTouchFreeArea += TryHideList;
            SetActiveTrue();

            while (layoutGroup.spacing.x < 0)
            {
                yield return null;
                layoutGroup.spacing += Vector2.one * Time.unscaledDeltaTime * 200;
            }

            layoutGroup.spacing = Vector2.zero;
            isShowedList = true;
            showListCorotine = null;
        }

        private void SetSelectedOnly()
        {
            for (int i = 0; i < listElements.Length; i++)
            {
                // IsSelected can also reorder children, since WeaponLootComponent moves its
                // selected entry to the first slot.
                listElements[i].SetObjectActive(listElements[i].IsSelected());
            }

            // Toggling opens one second after the selection pass.
            timeNextSelect = Time.time + 1.0f;
        }

        private void SetActiveTrue()
        {
            foreach (var component in listElements)
            {
                component.SetObjectActive(component.IsCanNowUsed());
            }
        }

        private IEnumerator WaitSelectedItem()
        {
            // Polls at the end of each frame until some element becomes usable, then runs the
            // selection pass and ends.
            while (true)
            {
                yield return new WaitForEndOfFrame();
                int availableCount = 0;

                for (int i = 0; i < listElements.Length; i++)
                {
                    if (listElements[i].IsCanNowUsed())
                    {
                        availableCount++;

                        if (availableCount > 1)
                        {
                            break;
                        }
                    }
                }

                switch (availableCount)
                {
                    case 0:
                        continue;
                    case 1:
                    default:
                        SetSelectedOnly();
                        yield break;
                }
            }
        }
    }
}
