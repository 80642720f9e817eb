/*
 * Plays the listed sounds one after another, waiting for the duration AudioController.PlaySound
 * returns for each. Afterwards it optionally switches to nextScene using the Tween transition with
 * a value of 2.
 */
using FenveFen;
using UnityEngine;
using System.Collections;

namespace Comics
{
	public class CX_SoundScenes : MonoBehaviour
	{
		[SerializeField] private string[] soundNames;
		[SerializeField] private Scenes nextScene;
		public bool isGoToNewScenes;

		public void StartPlaySounds()
		{
			StartCoroutine(PlaySounds());
		}

		private IEnumerator PlaySounds()
		{
			// An empty list goes straight to the scene-switch check.
			foreach (var sound in soundNames)
			{
				yield return new WaitForSeconds(AudioController.PlaySound(sound,
					AudioController.StreamGroup.FX));
			}

		    if (isGoToNewScenes)
		        SceneLoader.Instance.SwitchToScene(nextScene, SceneLoader.TransitionMethod.Tween, 2f);
		}
	}
}
