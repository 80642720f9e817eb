/*
 * Loads a clip from Resources by name, trying the system-language folder before the shared folder,
 * and warns when asked and neither exists.
 */
using UnityEngine;

public static class LanguageAudio
{
	const string Folder = "Sounds/";

	public static AudioClip GetSoundByName(string name, bool warnIfMissing)
	{
		if (string.IsNullOrEmpty(name))
			return null;

		// Example: for "click" with English as the system language, it tries Sounds/English/click,
		// then Sounds/click.
		AudioClip clip = Resources.Load<AudioClip>(Folder + Application.systemLanguage + "/" + name)
			?? Resources.Load<AudioClip>(Folder + name);

		if (clip == null && warnIfMissing)
			Debug.LogWarning("LanguageAudio: no sound \"" + name + "\" in Resources/" + Folder);

		return clip;
	}
}
