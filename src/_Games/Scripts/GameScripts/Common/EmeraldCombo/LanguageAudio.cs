using UnityEngine;

/// <summary>
/// Finds the game's sounds by name: the clip for the player's language, Resources "Sounds/&lt;language&gt;/name", if there is one,
/// else the common one, "Sounds/name".
/// </summary>
public static class LanguageAudio
{
	const string Folder = "Sounds/";

	/// <summary>The clip of that name, or null (with a warning when warnIfMissing).</summary>
	public static AudioClip GetSoundByName(string name, bool warnIfMissing)
	{
		if (string.IsNullOrEmpty(name))
			return null;

		AudioClip clip = Resources.Load<AudioClip>(Folder + Application.systemLanguage + "/" + name)
			?? Resources.Load<AudioClip>(Folder + name);

		if (clip == null && warnIfMissing)
			Debug.LogWarning("LanguageAudio: no sound \"" + name + "\" in Resources/" + Folder);

		return clip;
	}
}
