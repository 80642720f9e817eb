using UnityEngine;

namespace FenveFen
{
	public static class RectTransformUtils
	{
		/// <summary>Moves the pivot to the middle of the rect without moving the rect.</summary>
		public static void CenterPivot(RectTransform rectTransform)
		{
			Vector2 shift = new Vector2(0.5f, 0.5f) - rectTransform.pivot;
			rectTransform.pivot = new Vector2(0.5f, 0.5f);
			rectTransform.anchoredPosition += Vector2.Scale(shift, rectTransform.sizeDelta);
		}
	}
}
