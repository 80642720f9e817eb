/*
 * Moves a RectTransform's pivot to its centre without moving it on screen, by shifting
 * anchoredPosition by the pivot change scaled by sizeDelta.
 */
using UnityEngine;

namespace FenveFen
{
	public static class RectTransformUtils
	{
		public static void CenterPivot(RectTransform rectTransform)
		{
			Vector2 shift = new Vector2(0.5f, 0.5f) - rectTransform.pivot;
			rectTransform.pivot = new Vector2(0.5f, 0.5f);
			// Example: pivot (0, 0), sizeDelta (100, 50) gives shift (0.5, 0.5) and moves the
			// position by (50, 25).
			rectTransform.anchoredPosition += Vector2.Scale(shift, rectTransform.sizeDelta);
		}
	}
}
