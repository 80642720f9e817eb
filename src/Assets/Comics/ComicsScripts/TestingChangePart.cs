/*
 * Steps through the parts array like pages, turning on only the part whose index equals currID and
 * releasing audio on each change. Moving forward past the last part switches to nextScene instead.
 * Instance is set in Awake and cleared in OnDestroy.
 */
using FenveFen;
using UnityEngine;

namespace Comics
{
	public class TestingChangePart : MonoBehaviour
	{
		public GameObject[] parts;
		public Scenes nextScene;
		private int currID;

		public static TestingChangePart Instance { get; private set; }

		private void Awake()
		{
			Instance = this;
		}

		private void OnDestroy()
		{
			Instance = null;
		}

		private void SetNextPart()
		{
			currID++;
		}

		public void LoadNextPart()
		{
			currID++;

			if (currID < parts.Length)
			{
				AudioController.Release(true);

				for (int i = 0; i < parts.Length; i++)
				{
					parts[i].SetActive(currID == i);
				}
			}
			else
				SceneLoader.Instance.SwitchToScene(nextScene);
		}

		/// <summary>
		/// Returns false without changing anything when already at index 0, letting the caller
		/// decide what going back from the first part means.
		/// </summary>
		public bool LoadPrevius()
		{
			if (currID > 0)
			{
				AudioController.Release(true);
				currID--;

				for (int i = 0; i < parts.Length; i++)
				{
					parts[i].SetActive(currID == i);
				}

				return true;
			}

			return false;
		}
	}
}
