/*
 * Room that moves back and forth between two endpoints when the player, standing inside it,
 * completes the swipe shown to them. The endpoints come from the current position and
 * nextPositionOffset, and isFirstPosition records which end the room is at. A move closes the
 * room's doors, slides the rigidbody at movementSpeed in physics steps, flips isFirstPosition and
 * reopens the doors. OnMoveAction is raised at the start and at the end. Entering the trigger
 * shows a swipe arrow through PlatformerUI, and completing it starts the move and restores the
 * controls once movement ends.
 */
using System;
using System.Collections;
using UnityEngine;
using Platformer.UI;

namespace Platformer.LevelLogic
{
    [RequireComponent(typeof(Rigidbody2D))]
    public class WaterPlanetMoovableRoom : MonoBehaviour
    {
        [SerializeField] private Vector2 nextPositionOffset = Vector2.zero;
        [SerializeField] private float movementSpeed = 4f;
        [SerializeField] private bool isEnabledLogic = true;
        [SerializeField] private WaterPlanetMoovableDoor[] doors = new WaterPlanetMoovableDoor[0];
        [SerializeField] private AudioClip moveSound = null;

        /// <summary>
        /// During a move this still describes the starting end; it flips only on arrival.
        /// </summary>
        public bool isFirstPosition { get; private set; } = true;
        public bool isMoovingNow { get; private set; }
        public Rigidbody2D rigidbody2D { get; private set; }

        /// <summary>
        /// The bool is false when a move starts and true when it finishes; the direction is the
        /// move's dominant axis.
        /// </summary>
        public event Action<bool, SwipeController.SwipeDirection> OnMoveAction;

        private Vector2 firstPosition;
        private Vector2 secondPosition;
        private bool isPlayerInRoom;
        private bool isSwipeShown;

        private void Awake()
        {
            rigidbody2D = GetComponent<Rigidbody2D>();
            CalculatePositions();
        }

        private void OnDestroy()
        {
            // Drops all subscribers so a destroyed room keeps no references to its listeners.
            OnMoveAction = null;
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            // Repeated enters before an exit are ignored, so the swipe is requested once per
            // visit.
            if (!isPlayerInRoom && collision.CompareTag("Player"))
            {
                isPlayerInRoom = true;
                ShowSwipe();
            }
        }

        private void OnTriggerExit2D(Collider2D collision)
        {
            if (isPlayerInRoom && collision.CompareTag("Player"))
            {
                isPlayerInRoom = false;
            }
        }

        public void SetEnabledLogic(bool isEnabled)
        {
            isEnabledLogic = isEnabled;

            // Re-enabling while the player is already inside offers the swipe at once, without
            // waiting for a new trigger entry.
            if (isEnabled && isPlayerInRoom)
                ShowSwipe();
        }

        /// <summary>
        /// Anchors both endpoints on the rigidbody's current position. Example: at (10, 0) with
        /// offset (0, 5), the first end gives a second of (10, 5), and the second end gives a first
        /// of (10, -5). Call it again after relocating the room, or the old endpoints stay in use.
        /// </summary>
        public void CalculatePositions()
        {
            if (isFirstPosition)
            {
                firstPosition = rigidbody2D.position;
                secondPosition = firstPosition + nextPositionOffset;
            }
            else
            {
                secondPosition = rigidbody2D.position;
                firstPosition = secondPosition - nextPositionOffset;
            }
        }

        public void OpenDoors()
        {
            foreach (var door in doors)
            {
                door.OpenDoorInAnyCase();
            }
        }

        private void CloseDoors()
        {
            foreach (var door in doors)
            {
                door.CloseDoor();
            }
        }

        public void MoveToNextPosition(bool isForced = false)
        {
            // Ignored while already moving; isForced bypasses only the disabled-logic check, not
            // the moving check.
            if (isMoovingNow || (!isForced && !isEnabledLogic))
                return;

            StartCoroutine(MoveAction(isFirstPosition ? secondPosition : firstPosition));
        }

        private IEnumerator MoveAction(Vector2 targetPosition)
        {
            isMoovingNow = true;
            // The direction is computed from the actual start position to the target, reduced to
            // its dominant axis.
            SwipeController.SwipeDirection direction = GetDirection(targetPosition - rigidbody2D.position);

            CloseDoors();
            if (OnMoveAction != null)
                OnMoveAction(false, direction);

            if (moveSound)
                AudioPlatformer.Instance.PlaySoundShortAtPoint(moveSound, AudioPlatformer.AudioGroups.Effect, transform.position);

            // Exact equality ends the loop because MoveTowards returns the target itself once it
            // is within one step. Example: speed 4 with 0.02 s steps moves 0.08 units per step, so
            // a 5-unit move takes 63 steps.
            while (rigidbody2D.position != targetPosition)
            {
                rigidbody2D.MovePosition(Vector2.MoveTowards(rigidbody2D.position, targetPosition, movementSpeed * Time.fixedDeltaTime));
                yield return new WaitForFixedUpdate();
            }
            // Clears leftover velocity so the room stays at the target.
            rigidbody2D.velocity = Vector2.zero;

            isFirstPosition = !isFirstPosition;
            isMoovingNow = false;

            OpenDoors();
            if (OnMoveAction != null)
                OnMoveAction(true, direction);
        }

        private void ShowSwipe()
        {
            // Skipped while moving or while an arrow is already up; isSwipeShown is reset only by
            // the done or cancel callback.
            if (!isEnabledLogic || isMoovingNow || isSwipeShown)
                return;

            isSwipeShown = true;
            // Vector to the other endpoint from where the room is now.
            Vector2 toNext = (isFirstPosition ? secondPosition : firstPosition) - rigidbody2D.position;
            PlatformerUI.Instance.ShowSwipeArrow(GetDirection(toNext), OnSwipeDone, OnSwipeCancel);
        }

        private void OnSwipeDone()
        {
            isSwipeShown = false;
            PlatformerUI.Instance.HideCancelButton();
            // If logic was disabled meanwhile, MoveToNextPosition returns without moving and the
            // coroutine below restores the controls on its first check.
            MoveToNextPosition();
            StartCoroutine(ShowControllsAfterMove());
        }

        private void OnSwipeCancel()
        {
            isSwipeShown = false;
            PlatformerUI.Instance.HideControllUI(false, 1f);
        }

        private IEnumerator ShowControllsAfterMove()
        {
            yield return new WaitForFixedUpdate();

            // MoveAction sets isMoovingNow before its first yield, so a move that started is
            // already visible to this loop.
            while (isMoovingNow)
                yield return null;

            PlatformerUI.Instance.HideControllUI(false, 1f);
        }

        private static SwipeController.SwipeDirection GetDirection(Vector2 delta)
        {
            // Ties go to the horizontal axis. Example: (3, -3) gives Right, (0.5, -2) gives Down,
            // and a zero vector gives Left because 0 is not greater than 0.
            if (Mathf.Abs(delta.x) >= Mathf.Abs(delta.y))
                return delta.x > 0f ? SwipeController.SwipeDirection.Right : SwipeController.SwipeDirection.Left;

            return delta.y > 0f ? SwipeController.SwipeDirection.Up : SwipeController.SwipeDirection.Down;
        }
    }
}
