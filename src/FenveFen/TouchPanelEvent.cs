/*
 * Raises OnTouch when a pointer presses on the panel, and can hide the panel and stop its raycasts
 * through its CanvasGroup.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FenveFen
{
	[RequireComponent(typeof(CanvasGroup))]
	public class TouchPanelEvent : MonoBehaviour, IPointerDownHandler
	{
		public event Action OnTouch;

		public CanvasGroup group;
		public Image raycastImage;

		private void Awake()
		{
			// Falls back to components on the same object when the inspector fields are empty.
			if (group == null)
				group = GetComponent<CanvasGroup>();
			if (raycastImage == null)
				raycastImage = GetComponent<Image>();
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			if (OnTouch != null)
				OnTouch();
		}

		public void DisableButton()
		{
			group.alpha = 0f;
			group.blocksRaycasts = false;
		}
	}
}
