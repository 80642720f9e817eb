using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Keeps its object from one scene to the next, until a scene is loaded while destroyOnNextScene is set; while it stays,
/// it tells its parts that keep scene objects (IOnSwitchScene) that the scene has changed.
/// </summary>
public class DontDestroyThis : MonoBehaviour
{
	public static bool destroyOnNextScene;

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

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
