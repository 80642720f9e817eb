/*
 * Sound and transition methods for a comic scene object that needs an Animator. They play, loop or
 * stop named effects, time a list of sounds with extra delays, and hand over to the next scene
 * piece.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using FenveFen;

namespace Comics
{
	[RequireComponent (typeof(Animator))]
	public class SoundFX : MonoBehaviour
	{
		[System.Serializable]
		public struct Sound
		{
			public string name;
			public float delay;
		}

		[SerializeField]private Sound[] soundFXNames;
		[SerializeField] private GameObject nextSceneObj;
		[SerializeField] private GameObject nextScenePrefab;

		public void StartNewAnim()
		{
			AudioController.Release(true);
			// A prefab wins over an object. The prefab case hides this object, spawns the prefab
			// and destroys this object 0.5 seconds later. With neither set, only the audio release
			// happens.
			if (nextScenePrefab)
			{
				gameObject.SetActive(false);
				Instantiate(nextScenePrefab);
				Destroy(gameObject, 0.5f);
			}
			else if (nextSceneObj)
			{
				gameObject.SetActive(false);
				nextSceneObj.SetActive(true);
			}
		}

		public void StartNewAnimation (int sc)
		{
		    StartNewAnim();
		}

		/// <summary>
		/// Skips the call while a sound of that name is playing; PlayOneSp below plays without that
		/// check.
		/// </summary>
		public void PlayOne (string name)
		{
			if (!AudioController.IsSoundPlaying(name))
				AudioController.PlaySound(name, AudioController.StreamGroup.FX);
		}

		public void PlayOneSp (string name)
		{
			AudioController.PlaySound(name, AudioController.StreamGroup.FX);
		}

		public void PlayLoopSound (string name)
		{
			if (!AudioController.IsSoundPlaying(name))
				AudioController.PlaySound(name, AudioController.StreamGroup.FX, 1, true);
		}

		public void StopLoopFX (string name)
		{
			AudioController.StopSound(name);
		}

		/// <summary>
		/// Reads the clip length from LanguageAudio before playing, and returns it even when the
		/// sound was already playing and so not started again.
		/// </summary>
		public float PlayLenght (string name)
		{
			AudioClip clip = LanguageAudio.GetSoundByName (name, false);
			float playLenght = clip.length;

			if (!AudioController.IsSoundPlaying(name))
				AudioController.PlaySound(name, AudioController.StreamGroup.FX);

			return playLenght;
		}


		public void PlayListSoundsAllDelays ()
		{
			// Started by name, so the string must match PlayCicleDelay; StopCoroutine with the
			// same name can end it.
			StartCoroutine("PlayCicleDelay");
		}


		/// <summary>
		/// Each step waits the clip length plus that entry's delay: a 1.5-second clip with delay
		/// 0.5 holds the next sound back 2 seconds.
		/// </summary>
		private IEnumerator PlayCicleDelay ()
		{
			float delay = 0;
			for (int i = 0; i < soundFXNames.Length; i++)
			{
				float lenght = PlayLenght(soundFXNames[i].name);
				delay = lenght + soundFXNames[i].delay;
				yield return new WaitForSeconds(delay);
			}
		}
	}
}
