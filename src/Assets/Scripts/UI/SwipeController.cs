/*
 * Shows an animated swipe hint and waits for a mouse or touch drag in a requested direction before
 * running a callback. ShowSwipe activates the object, fires the matching animator trigger, adds
 * the callback and starts WaitSwipe. A matching drag calls SwipeDoneAction, which runs and clears
 * the callbacks and hides both the hint and cancelButton. HideSwipe drops the callbacks and hides
 * them without running anything.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Platformer.UI
{
    [RequireComponent(typeof(Animator))]
    public class SwipeController : MonoBehaviour
    {
        public enum SwipeDirection
        {
            Up,
            Down,
            Left,
            Right,
            Any
        }
        [SerializeField]
        private GameObject cancelButton;

        Animator animator;
        SwipeDirection direction = SwipeDirection.Any;
        Vector2 firstPressPos;

        private event Action OnSwipe;

        void Awake()
        {
            animator = GetComponent<Animator>();
        }

        public void ShowSwipe(SwipeDirection direction, Action OnSwipeCalback)
        {
            gameObject.SetActive(true);

            this.direction = direction;
            // The trigger name is the enum name with a Swipe prefix, such as SwipeLeft, so the
            // Animator needs one trigger per value.
            animator.SetTrigger("Swipe" + direction.ToString());
            // Callbacks accumulate if ShowSwipe is called again before a swipe or a hide, and all
            // of them run on the next accepted swipe.
            OnSwipe += OnSwipeCalback;

            // Resetting to zero means a release counts only after a press seen while waiting; a
            // press that began before ShowSwipe is ignored.
            firstPressPos = Vector2.zero;
            StartCoroutine(WaitSwipe());
        }

        public void HideSwipe()
        {
            StopCoroutine("WaitSwipe");
            OnSwipe = null;

            // Deactivating the object also ends any coroutine running on it.
            gameObject.SetActive(false);
            cancelButton.SetActive(false);
        }


        void SwipeDoneAction()
        {
            if (OnSwipe != null)
            {
                OnSwipe();

                OnSwipe = null;
            }

            gameObject.SetActive(false);
            cancelButton.SetActive(false);
        }

        IEnumerator WaitSwipe()
        {
            Vector2 currentSwipe;

            while (true)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    firstPressPos = Input.mousePosition;
                }

                if (Input.GetMouseButtonUp(0) && firstPressPos != Vector2.zero)
                {
                    //create vector from the two points
                    currentSwipe = new Vector2(Input.mousePosition.x - firstPressPos.x, Input.mousePosition.y - firstPressPos.y);

                    //normalize the 2d vector
                    currentSwipe.Normalize();

                    // Only the sign of one component is tested. A drag from (100, 100) to (300,
                    // 90) is mostly rightward, yet it also passes the Down check because y is
                    // slightly negative. A release in the wrong direction keeps the loop waiting.
                    switch (direction)
                    {
                        case SwipeDirection.Any:
                            SwipeDoneAction();
                            yield break;
                        case SwipeDirection.Down:
                            if (currentSwipe.y < 0) //Down swipe
                            {
                                SwipeDoneAction();
                                yield break;
                            }
                            break;
                        case SwipeDirection.Left:
                            if (currentSwipe.x < 0) //Left swipe
                            {
                                SwipeDoneAction();
                                yield break;
                            }
                            break;
                        case SwipeDirection.Right:
                            if (currentSwipe.x > 0) //Right swipe
                            {
                                SwipeDoneAction();
                                yield break;
                            }
                            break;
                        case SwipeDirection.Up:
                            if (currentSwipe.y > 0) //Up swipe
                            {
                                SwipeDoneAction();
                                yield break;
                            }
                            break;
                    }
                }
                yield return null;
            }
        }
    }
}
