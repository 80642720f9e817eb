/*
 * Drives an on-screen stick from pointer events and turns its offset into a direction vector.
 * Pointer down marks the stick active and runs the same logic as a drag. A drag moves the stick
 * under the pointer, clamps each enabled axis to plus or minus movementRange, holds disabled axes
 * at their resting value, and stores the offset scaled to about -1..1 in directionValue. Pointer
 * up puts the base and stick back where Awake found them and zeroes the direction.
 */
namespace Platformer.UI
{
	using UnityEngine;
	using UnityEngine.EventSystems;

	/// <summary>
	/// Implements pointer down, drag and up handlers, so the event system calls it directly;
	/// OnPointerUp and OnPointerDown are virtual for subclasses.
	/// </summary>
	public class SimpleJoystick : MonoBehaviour, IPointerDownHandler, IEventSystemHandler, IDragHandler, IPointerUpHandler
	{
		public Camera CurrentEventCamera
		{ get; set; }

		public bool IsActive
		{ get; protected set; }

		[Tooltip("Constraints on the joystick movement axis")]
		public ControlMovementDirection JoystickMoveAxis = ControlMovementDirection.Both;

		protected float movementRange;

		protected Vector2 initialStickPosition;
		protected Vector2 intermediateStickPosition;
		protected Vector2 initialBasePosition;

		[SerializeField]
		protected RectTransform baseTransform;

		[SerializeField]
		protected RectTransform stickTransform;

		/// <summary>
		/// Reciprocal of movementRange so each drag multiplies instead of divides; it is only
		/// correct while kept in step with movementRange, which SetMovementRange does.
		/// </summary>
		protected float oneOverMovementRange;
		protected PlayerController playerController;
		protected PlatformerUI platformerUI;

		protected Vector2 directionValue;

		protected void Awake()
		{
			initialStickPosition = stickTransform.anchoredPosition;
			// The intermediate position starts at the resting stick position and is the origin
			// that directionValue is measured from.
			intermediateStickPosition = initialStickPosition;
			initialBasePosition = baseTransform.anchoredPosition;
			stickTransform.anchoredPosition = initialStickPosition;
			baseTransform.anchoredPosition = initialBasePosition;
			// Uses whatever movementRange holds at Awake; SetMovementRange recomputes it later.
			oneOverMovementRange = 1.0f / movementRange;
		}

		protected void Start()
		{
			playerController = PlayerController.CurrentPlayer;
			platformerUI = PlatformerUI.Instance;
		}

		public void OnDrag(PointerEventData eventData)
		{
			// Falls back to the last stored camera when the event carries none.
			CurrentEventCamera = eventData.pressEventCamera ?? CurrentEventCamera;

			Vector3 globalMousePos;
			RectTransformUtility.ScreenPointToWorldPointInRectangle(stickTransform, eventData.position, CurrentEventCamera, out globalMousePos);
			stickTransform.position = globalMousePos;

			directionValue = stickTransform.anchoredPosition;

			// Axis constraint is tested bitwise, so Both passes both checks. Example: range 100,
			// stick at (150, 30), origin (0, 0), Both: x clamps to 100, y stays 30, and
			// directionValue becomes (1, 0.3).
			if ((JoystickMoveAxis & ControlMovementDirection.Horizontal) == 0)
				directionValue.x = intermediateStickPosition.x;
			else
				directionValue.x = Mathf.Clamp(directionValue.x, -movementRange, movementRange);
			if ((JoystickMoveAxis & ControlMovementDirection.Vertical) == 0)
				directionValue.y = intermediateStickPosition.y;
			else
				directionValue.y = Mathf.Clamp(directionValue.y, -movementRange, movementRange);

			// The stick is drawn at the clamped position, not the raw pointer position.
			stickTransform.anchoredPosition = directionValue;

			directionValue = (directionValue - intermediateStickPosition) * oneOverMovementRange;
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			baseTransform.anchoredPosition = initialBasePosition;
			stickTransform.anchoredPosition = initialStickPosition;
			intermediateStickPosition = initialStickPosition;
			directionValue = Vector2.zero;
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			IsActive = true;
			OnDrag(eventData);
		}

		/// <summary>
		/// Keeps the range and its reciprocal in step; call this before dragging for the scaling to
		/// match the range.
		/// </summary>
		public void SetMovementRange(float range)
		{
			movementRange = range;
			oneOverMovementRange = 1.0f / movementRange;
		}
	}
}
