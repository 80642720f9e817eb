/*
 * Shows an icon as a short tweened message: either it pops up in place and fades, or it flies to a
 * point and fades, and both end by deactivating the object. Starting a message kills the running
 * one first, and the sequences run on unscaled time, so they play during pause.
 */
namespace Platformer.UI
{
	using DG.Tweening;
	using UnityEngine;
	using UnityEngine.UI;

	public class UIHelpMessage : MonoBehaviour
	{
		[SerializeField]
		private Image iconImage;

		[SerializeField]
		private float popDuration = 0.2f;

		[SerializeField]
		private float flyDuration = 0.5f;

		[SerializeField]
		private float fadeDuration = 0.3f;

		[Tooltip("How far from its point a flying icon starts, in the canvas units")]
		[SerializeField]
		private float flyDistance = 150f;

		private Sequence messageSequence;

		public void ShowMessage(Sprite icon, Vector3 position, float duration = 0.6f)
		{
			Prepare(icon, position);
			transform.localScale = Vector3.zero;

			// With the defaults the timeline is 0.2 s pop, 0.6 s hold and 0.3 s fade, ending at
			// 1.1 s.
			messageSequence = DOTween.Sequence()
				.Append(transform.DOScale(1f, popDuration).SetEase(Ease.OutBack))
				.AppendInterval(duration)
				.Append(iconImage.DOFade(0f, fadeDuration))
				.AppendCallback(Hide)
				.SetUpdate(true);
		}

		public void ShowMessageToPoint(Sprite icon, Vector3 position, float directionY)
		{
			Prepare(icon, position);
			transform.localScale = Vector3.one;
			// The start is offset by flyDistance, converted to world units through lossyScale.y:
			// directionY 1 starts below the point and rises to it, −1 starts above.
			transform.position = position - Vector3.up * (directionY * flyDistance * transform.lossyScale.y);

			// With the defaults the icon flies for 0.5 s, then fades for 0.3 s, ending at 0.8 s.
			messageSequence = DOTween.Sequence()
				.Append(transform.DOMove(position, flyDuration).SetEase(Ease.OutQuad))
				.Append(iconImage.DOFade(0f, fadeDuration))
				.AppendCallback(Hide)
				.SetUpdate(true);
		}

		public void InstantlyHideMessage()
		{
			KillMessage();
			Hide();
		}

		private void Prepare(Sprite icon, Vector3 position)
		{
			KillMessage();

			if (iconImage == null)
			{
				// Falls back to an Image on the same object when none is assigned.
				iconImage = GetComponent<Image>();
			}

			iconImage.sprite = icon;
			// Alpha is reset because a previous fade may have left it at 0.
			Color color = iconImage.color;
			color.a = 1f;
			iconImage.color = color;

			transform.position = position;
			gameObject.SetActive(true);
		}

		private void KillMessage()
		{
			// Skips sequences that are already finished or killed, then drops the reference.
			if (messageSequence != null && messageSequence.IsActive())
			{
				messageSequence.Kill();
			}
			messageSequence = null;
		}

		private void Hide()
		{
			gameObject.SetActive(false);
		}

		private void OnDestroy()
		{
			// Killing here keeps a running sequence from calling Hide on a destroyed object.
			KillMessage();
		}
	}
}
