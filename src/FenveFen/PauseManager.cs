/*
 * Single-instance pause state: SetPause stores the flag, can freeze time, and raises the static
 * OnPause event.
 */
using System;
using UnityEngine;

namespace FenveFen
{
	public class PauseManager : MonoBehaviour
	{
		public static PauseManager Instance { get; private set; }

		public static event Action<bool> OnPause;

		private bool isPaused;

		private void Awake()
		{
			if (Instance && Instance != this)
			{
				Destroy(this);
				return;
			}
			Instance = this;
		}

		private void OnDestroy()
		{
			if (Instance == this) Instance = null;
		}

		public bool IsPaused()
		{
			return isPaused;
		}

		public void SetPause(bool pause, bool stopTime)
		{
			isPaused = pause;
			// With stopTime false only the flag changes; with true, unpausing always sets the time
			// scale to 1, whatever it was before the pause.
			if (stopTime) Time.timeScale = pause ? 0f : 1f;
			if (OnPause != null) OnPause(pause);
		}
	}
}
