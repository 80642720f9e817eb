/*
 * Tap-to-fill meter: a mouse press adds a step, otherwise the value drains over time, and the
 * image fill mirrors it. Reaching full fires OnDone once and stops updates until the object is
 * enabled again.
 */
namespace Platformer.UI
{
	using System;
	using UnityEngine;
	using UnityEngine.UI;

	public class ProgressAction : MonoBehaviour
	{
		public event Action OnDone;

		[SerializeField]
		private Image fillImage;

		[SerializeField]
		private float stepPerTap = 0.1f;

		[SerializeField]
		private float drainPerSecond = 0.15f;

		private float value;

		private bool isDone;

		private void OnEnable()
		{
			value = 0f;
			isDone = false;
			ShowValue();
		}

		private void OnDisable()
		{
			// Subscribers are dropped on disable, so callers must subscribe again after each
			// enable.
			OnDone = null;
		}

		private void Update()
		{
			if (isDone)
			{
				return;
			}

			if (Input.GetMouseButtonDown(0))
			{
				value += stepPerTap;
			}
			else
			{
				// With the defaults, drain is 0.15 per second against 0.1 per tap, so more than
				// 1.5 taps a second are needed to make progress.
				value -= drainPerSecond * Time.deltaTime;
			}

			value = Mathf.Clamp01(value);
			ShowValue();

			if (value >= 1f)
			{
				isDone = true;
				// Copied and cleared before the call, so handlers run once and anything subscribed
				// during the call is kept for the next fill.
				Action onDone = OnDone;
				OnDone = null;
				if (onDone != null)
				{
					onDone();
				}
			}
		}

		private void ShowValue()
		{
			if (fillImage != null)
			{
				fillImage.fillAmount = value;
			}
		}
	}
}
