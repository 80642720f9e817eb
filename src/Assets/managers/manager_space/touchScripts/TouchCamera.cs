/*
 * Pans the camera horizontally by single-touch drag, clamped to limitsMove, and skips input while
 * CameraManager is moving or disallows movement. Each touch is classified when it begins: as UI,
 * as a planet or as a click. Moving past a threshold turns it into a swipe, and a click that ends
 * unchanged is forwarded to the station. touchType is public so the station can ignore clicks that
 * were swipes.
 */
using UnityEngine;

namespace SpaceMap
{
    [RequireComponent(typeof(Camera), typeof(CameraManager))]
    public class TouchCamera : MonoBehaviour
    {
        public ConstraintCoord limitsMove;
        
        private Vector2 firstPressPos;

        private Camera thisCamera;
        private CameraManager thisManager;

        [System.NonSerialized]
        public TouchType touchType;

        void Awake()
        {
            thisCamera = GetComponent<Camera>();
            thisManager = GetComponent<CameraManager>();
        }
        void Update()
        {
            if (thisManager.isMoving || !thisManager.CanMove)
            {
                return;
            }
            MoveSystem();
        }

        /// <summary>
        /// Only x is clamped and applied; y and z keep their current values, so vertical drag is
        /// discarded.
        /// </summary>
        private void Clamp(Vector2 newPosition)
        {
            Vector3 clampedPositions = transform.position;

            clampedPositions.x = limitsMove.Clamp(newPosition.x);
            transform.position = clampedPositions;
        }

        public bool IsPointerOnPlanet(Vector2 screenPosition) {
            Vector3 worldPoint = Camera.main.ScreenToWorldPoint (screenPosition);
            RaycastHit2D hit2d = Physics2D.Raycast (worldPoint, Vector2.zero);

			if (hit2d.collider != null) {
				Debug.Log (hit2d.transform.name);
			}

			return hit2d.collider != null;
        }

        public enum TouchType { none, PointOnUI, PointerOnPlanet, IsSwipe, IsClick }
        
        private void OnPointerStart(Vector2 pointerPosition)
        {
            firstPressPos = pointerPosition;

            if (GUIManager.Instance.IsPointerOnUI(firstPressPos))
            {
                touchType = TouchType.PointOnUI;
            }else if (IsPointerOnPlanet(firstPressPos))
            {
                touchType = TouchType.PointerOnPlanet;
            }else
            {
                touchType = TouchType.IsClick;
            }
        }

		/// <summary>
		/// A touch still marked as a click forwards to the station with null event data; every end
		/// resets the type.
		/// </summary>
		private void OnPointerEnded()
		{
			if (touchType == TouchType.IsClick)
			{
				GameManager.Instance.MapManager.Station.OnPointerClick(null);
			}
		
			touchType = TouchType.none;
		}

        private void OnPointerDraw(Vector2 mousePosition)
        {
            if (touchType == TouchType.PointOnUI){
                return;
            }

            // Squared threshold 40 is about 6.3 pixels. Orthographic size is half the view height,
            // so 2*size/pixelHeight is world units per pixel: size 5 and height 1000 turn a
            // 100-pixel drag into 1 unit. The offset is press minus current, so the camera moves
            // against the finger. Resetting firstPressPos makes each step incremental.
            if ((firstPressPos - mousePosition).sqrMagnitude > 40)
            {
                Vector2 newPosition = transform.position + transform.TransformDirection((firstPressPos - mousePosition) * thisCamera.orthographicSize / thisCamera.pixelHeight*2);
                firstPressPos = mousePosition;

                Clamp(newPosition);

                touchType = TouchType.IsSwipe;
            }
        }

        private void MoveSystem()
        {
            if (Input.touchCount == 0)
            {
                return;
            }

            for (int i = 0; i < Input.touchCount; ++i)
            {
                Touch touch = Input.GetTouch(0);

                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        OnPointerStart(touch.position);
                        break;
                    case TouchPhase.Ended:
					case TouchPhase.Canceled:
						OnPointerEnded ();
                        break;
                    case TouchPhase.Moved:
                        OnPointerDraw(touch.position);
                        break;
                }
            }
        }
    }
}
