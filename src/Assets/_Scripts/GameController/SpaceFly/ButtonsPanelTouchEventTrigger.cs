/*
 * Steers the player's ship from a UI panel by following one pointer at a time. Pointer down claims
 * the pointer and starts movement toward it, drag updates the target, and pointer up of the same
 * pointer stops movement. Screen positions become world positions through the main camera.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace SpaceFly
{
    public class ButtonsPanelTouchEventTrigger : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
    {
        private SpaceShipController shipController;

        /// <summary>
        /// A negative value means no pointer is claimed, and -5 marks that state. Other pointers
        /// are ignored while one is held.
        /// </summary>
        private int currTouchID = -5;
        private bool isReadyTouch;

        private Camera mainCamera;

        private void Start()
        {
            mainCamera = Camera.main;
            shipController = SpaceShipController.Instance;

            isReadyTouch = true;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (isReadyTouch && currTouchID < 0)
            {
                currTouchID = eventData.pointerId;
                shipController.SetMovememnt(true);
                shipController.SetTargetPosition(GetPointerWorldPosition(eventData.position));
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (isReadyTouch && currTouchID == eventData.pointerId)
            {
                currTouchID = -5;
                shipController.SetMovememnt(false);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (isReadyTouch && currTouchID == eventData.pointerId)
            {
                shipController.SetTargetPosition(GetPointerWorldPosition(eventData.position));
            }
        }

        private Vector2 GetPointerWorldPosition(Vector2 screanPosition)
        {
            // The Vector3 result is narrowed to Vector2, which drops z.
            return mainCamera.ScreenToWorldPoint(screanPosition);
        }
    }
}
