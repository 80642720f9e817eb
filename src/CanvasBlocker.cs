/*
 * Raises static events when the blocker object is enabled or disabled and when it is clicked.
 * Listeners such as DialoguePanel can react without a reference to it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CanvasBlocker: MonoBehaviour, IEventSystemHandler, IPointerClickHandler
{
	public delegate void Callback(bool locked);
	public delegate void ActionCallback();
	public static event Callback OnCanvasLocked;
	public static event ActionCallback OnClick;

	void OnEnable()
	{
		// An event with no subscribers is null, so each raise is guarded.
		if (OnCanvasLocked != null) 
		{
			OnCanvasLocked (true);
		}
	}

	void OnDisable()
	{
		if (OnCanvasLocked != null) 
		{
			OnCanvasLocked (false);
		}
	}

	private void Action()
	{
		if (OnClick != null) 
		{
			OnClick ();
		}
	}

	#region IPointerClickHandler implementation

	public void OnPointerClick (PointerEventData eventData)
	{
		Action ();
	}

	#endregion
}
