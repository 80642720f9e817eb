/*
 * Keeps its object across scene loads, and on each load either destroys it, when the static flag
 * is set, or calls OnSwitchScene on every IOnSwitchScene in its children, inactive ones included.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DontDestroyThis : MonoBehaviour
{
	public static bool destroyOnNextScene;

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	/// <summary>
	/// Unsubscribing stops the static sceneLoaded event from calling into a destroyed object.
	/// </summary>
	private void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (destroyOnNextScene)
			Destroy(gameObject);
		else
			foreach (var part in GetComponentsInChildren<Platformer.IOnSwitchScene>(true))
				part.OnSwitchScene();
	}
}
