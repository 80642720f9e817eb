/*
 * Reads and writes audio, vibration and damage settings in PlayerPrefs. Switches are stored as 1
 * or 0 and read as on when missing, and volumes default to 1. Turning sounds or music on or off
 * saves at once, reapplies mute and volume to every AudioController channel, and then notifies the
 * matching listeners.
 */
using System;
using UnityEngine;

public static class GameSettings
{
	const string SoundsKey = "settings_sounds";
	const string MusicKey = "settings_music";
	const string VibroKey = "settings_vibro";
	const string DmgKey = "settings_dmg";
	const string SoundsVolKey = "settings_sounds_vol";
	const string MusicVolKey = "settings_music_vol";

	public static Action<bool> OnSoundsEnabled;
	public static Action<bool> OnMusicEnabled;

	public static bool IsSoundsEnabled() => GetSwitch(SoundsKey);
	public static bool IsMusicEnabled() => GetSwitch(MusicKey);
	public static bool IsVibroEnabled() => GetSwitch(VibroKey);
	public static bool IsDmgEnabled() => GetSwitch(DmgKey);

	public static float GetSoundsVol() => PlayerPrefs.GetFloat(SoundsVolKey, 1f);
	public static float GetMusicVol() => PlayerPrefs.GetFloat(MusicVolKey, 1f);

	public static void EnableSounds(bool enable)
	{
		SetSwitch(SoundsKey, enable);
		// Reapplied before listeners run, so playing channels already reflect the new state when
		// they are notified.
		AudioController.ApplySettings();
		OnSoundsEnabled?.Invoke(enable);
	}

	public static void EnableMusic(bool enable)
	{
		SetSwitch(MusicKey, enable);
		AudioController.ApplySettings();
		OnMusicEnabled?.Invoke(enable);
	}

	public static void EnableVibro(bool enable)
	{
		SetSwitch(VibroKey, enable);
	}

	/// <summary>
	/// A missing key reads as on; any stored value other than 1 reads as off.
	/// </summary>
	static bool GetSwitch(string key) => PlayerPrefs.GetInt(key, 1) == 1;

	static void SetSwitch(string key, bool value)
	{
		PlayerPrefs.SetInt(key, value ? 1 : 0);
		PlayerPrefs.Save();
	}
}
