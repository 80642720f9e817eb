/*
 * Persistent single-instance scene switcher. The first instance initialises saves and Play Games
 * sign-in, then loads scenes by their enum name, either at once or after fading a CanvasGroup
 * cover to opaque. Listeners of OnScreenObscured run just before each load. A switch in progress
 * blocks further switches until sceneLoaded clears the flag, and that handler also fades the cover
 * out and sends InitScene straight on to MainMenu.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace FenveFen
{
	public class SceneLoader : MonoBehaviour
	{
		public enum TransitionMethod { Default, Tween }

		public static SceneLoader Instance { get; private set; }

		public static event Action OnScreenObscured;

		[SerializeField] private CanvasGroup fader;

		private bool isSwitching;

		private void Awake()
		{
			if (Instance && Instance != this)
			{
				// A duplicate destroys its whole GameObject, so only the first loader and its
				// fader survive.
				Destroy(gameObject);
				return;
			}
			Instance = this;
			DontDestroyOnLoad(gameObject);
			SaveManager.Init();
			GooglePlayGamesManager.Authenticate();
			SceneManager.sceneLoaded += OnSceneLoaded;
		}

		private void OnDestroy()
		{
			if (Instance != this) return;
			SceneManager.sceneLoaded -= OnSceneLoaded;
			Instance = null;
		}

		public Scenes GetCurrentScene()
		{
			// The parse ignores case and throws if the active scene's name is not in Scenes.
			return Utils.ToEnum<Scenes>(SceneManager.GetActiveScene().name);
		}

		public void SwitchToScene(Scenes scene, TransitionMethod method = TransitionMethod.Default, float duration = 1f)
		{
			if (isSwitching) return;
			isSwitching = true;
			if (method == TransitionMethod.Tween && fader)
				StartCoroutine(FadeAndLoad(scene, duration));
			else
				Load(scene);
		}

		private IEnumerator FadeAndLoad(Scenes scene, float duration)
		{
			fader.gameObject.SetActive(true);
			fader.blocksRaycasts = true;
			// SetUpdate(true) runs the fade on unscaled time, so it still finishes when the time
			// scale is 0.
			yield return fader.DOFade(1f, duration).SetUpdate(true).WaitForCompletion();
			Load(scene);
		}

		private void Load(Scenes scene)
		{
			if (OnScreenObscured != null) OnScreenObscured();
			SceneManager.LoadScene(scene.ToString());
		}

		private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			// The flag is cleared before the InitScene redirect; otherwise that SwitchToScene call
			// would be ignored.
			isSwitching = false;
			if (scene.name == Scenes.InitScene.ToString()) SwitchToScene(Scenes.MainMenu);
			// Nothing to undo when there is no fader or it is already transparent, as after a
			// Default switch.
			if (!fader || fader.alpha <= 0f) return;
			fader.blocksRaycasts = false;
			fader.DOFade(0f, 0.3f).SetUpdate(true).OnComplete(() => fader.gameObject.SetActive(false));
		}
	}
}
