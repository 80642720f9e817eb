/*
 * Plays clips through a pool of AudioSource components on one persistent host object, each pooled
 * channel tagged with a group (FX, VOICE or MUSIC) and the name it was played under. Each play
 * takes an idle channel of the same group or adds a new source, then sets mute and volume from
 * GameSettings through Apply. IsSoundPlaying and StopSound match channels by that stored name.
 * Music gets an extra multiplier, musicVolume, which goes back to 1 whenever the music group is
 * released.
 */
using System.Collections.Generic;
using UnityEngine;

public static class AudioController
{
	public enum StreamGroup
	{
		FX,
		VOICE,
		MUSIC
	}

	class Channel
	{
		public AudioSource source;
		public StreamGroup group;
		public string name;
		public float volume;
	}

	static GameObject host;
	static readonly List<Channel> channels = new List<Channel>();
	static float musicVolume = 1f;

	/// <summary>
	/// Looks the clip up through LanguageAudio, so a language-specific clip wins over the shared
	/// one; returns 0 when nothing is found, otherwise the pitch-adjusted playing time.
	/// </summary>
	public static float PlaySound(string name, StreamGroup group = StreamGroup.FX, float volume = 1f, bool loop = false, float pitch = 1f)
	{
		AudioClip clip = LanguageAudio.GetSoundByName(name, true);
		if (clip == null)
			return 0f;

		Play(clip, name, group, volume, loop, pitch);
		return Length(clip, pitch);
	}

	public static float PlaySound(AudioClip clip, StreamGroup group = StreamGroup.FX, float volume = 1f, bool loop = false, float pitch = 1f)
	{
		return PlaySound(clip, out AudioSource source, group, volume, loop, pitch);
	}

	public static float PlaySound(AudioClip clip, out AudioSource source, StreamGroup group = StreamGroup.FX, float volume = 1f, bool loop = false, float pitch = 1f)
	{
		source = null;
		if (clip == null)
			return 0f;

		// The channel is named after clip.name, so StopSound and IsSoundPlaying must be given that
		// name.
		source = Play(clip, clip.name, group, volume, loop, pitch);
		return Length(clip, pitch);
	}

	public static bool IsSoundPlaying(string name)
	{
		foreach (var c in Channels())
			if (c.name == name && c.source.isPlaying)
				return true;
		return false;
	}

	public static void StopSound(string name)
	{
		foreach (var c in Channels())
			if (c.name == name)
				Free(c);
	}

	/// <summary>
	/// Release(false) stops effects and voices but leaves music playing.
	/// </summary>
	public static void Release(bool withMusic)
	{
		ReleaseSources(StreamGroup.FX);
		ReleaseSources(StreamGroup.VOICE);
		if (withMusic)
			ReleaseSources(StreamGroup.MUSIC);
	}

	public static void ReleaseSources(StreamGroup group)
	{
		foreach (var c in Channels())
			if (c.group == group)
				Free(c);

		if (group == StreamGroup.MUSIC)
			musicVolume = 1f;
	}

	public static void PlayMusic(string name, float volume = 1f)
	{
		// Releasing resets musicVolume to 1, so the new volume must be stored after this call or
		// it would be lost; it also means only one music track plays at a time.
		ReleaseSources(StreamGroup.MUSIC);
		musicVolume = volume;
		// The channel volume is 1 and the requested level lives in musicVolume, so SetMusicVolume
		// can change it later.
		PlaySound(name, StreamGroup.MUSIC, 1f, true);
	}

	public static void SetMusicVolume(float volume)
	{
		musicVolume = volume;
		ApplySettings();
	}

	internal static void ApplySettings()
	{
		foreach (var c in Channels())
			Apply(c);
	}

	static AudioSource Play(AudioClip clip, string name, StreamGroup group, float volume, bool loop, float pitch)
	{
		Channel c = GetFreeChannel(group);
		c.name = name;
		// A negative volume falls back to full volume 1.
		c.volume = volume < 0f ? 1f : volume;

		AudioSource source = c.source;
		source.Stop();
		source.clip = clip;
		source.loop = loop;
		source.pitch = pitch;
		source.outputAudioMixerGroup = null;
		// Settings are applied before Play so the first audible frame already has the right mute
		// and volume.
		Apply(c);
		source.Play();
		return source;
	}

	static void Apply(Channel c)
	{
		if (c.group == StreamGroup.MUSIC)
		{
			// the sounds switch silences the music too
			c.source.mute = !GameSettings.IsMusicEnabled() || !GameSettings.IsSoundsEnabled();
			// Example: channel 0.5, musicVolume 0.8, stored music volume 0.5 gives 0.5 × 0.8 × 0.5
			// = 0.2.
			c.source.volume = c.volume * musicVolume * GameSettings.GetMusicVol();
		}
		else
		{
			c.source.mute = !GameSettings.IsSoundsEnabled();
			c.source.volume = c.volume * GameSettings.GetSoundsVol();
		}
	}

	/// <summary>
	/// The channel stays in the list; with its source stopped, GetFreeChannel can hand it out
	/// again.
	/// </summary>
	static void Free(Channel c)
	{
		c.source.Stop();
		c.source.clip = null;
		c.name = null;
	}

	static float Length(AudioClip clip, float pitch)
	{
		// Example: a 2 s clip at pitch 2 lasts 1 s; pitch −2 gives the same; pitch 0 is floored to
		// 0.01, giving 200 s.
		return clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f);
	}

	static Channel GetFreeChannel(StreamGroup group)
	{
		// Only a channel of the same group whose source is not playing is reused; otherwise a new
		// source is added, so the pool only grows.
		foreach (var c in Channels())
			if (c.group == group && !c.source.isPlaying)
				return c;

		if (!host)
		{
			host = new GameObject("AudioController");
			Object.DontDestroyOnLoad(host);
		}

		var channel = new Channel { source = host.AddComponent<AudioSource>(), group = group };
		channel.source.playOnAwake = false;
		channels.Add(channel);
		return channel;
	}

	static List<Channel> Channels()
	{
		// If the host object has been destroyed its sources are gone too, so the stale channels
		// are dropped and the pool starts again.
		if (!host)
			channels.Clear();
		return channels;
	}
}
