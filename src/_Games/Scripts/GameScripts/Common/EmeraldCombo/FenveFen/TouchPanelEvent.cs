// The game's own code (written for the port from its callers): a screen panel (a backdrop, a free area) that reports
// touches on it. It is a "button" while its group blocks raycasts; DisableButton puts it out of use.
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

        /// <summary>Hides the panel at once and lets touches through it, so it raises no more OnTouch until its group
        /// blocks raycasts again.</summary>
        public void DisableButton()
        {
            group.alpha = 0f;
            group.blocksRaycasts = false;
        }
    }
}
