using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's sound system: plays clips, by name (from Resources "Sounds/") or as given, through AudioSources pooled by stream
/// group on one object kept across scenes. FX and VOICE follow the sounds switch and volume of GameSettings, MUSIC the music
/// switch and volume times the volume of the music playing, and the sounds switch too; a switched-off group plays muted, so
/// it is heard again at once when switched on.
/// </summary>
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

	/// <summary>Plays the clip of that name; a volume below 0 means the group's own volume. Returns how long it plays, 0 when not found.</summary>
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

	/// <summary>As PlaySound, and hands out the source that plays it (null when there is no clip).</summary>
	public static float PlaySound(AudioClip clip, out AudioSource source, StreamGroup group = StreamGroup.FX, float volume = 1f, bool loop = false, float pitch = 1f)
	{
		source = null;
		if (clip == null)
			return 0f;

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

	/// <summary>Stops every sound; the music too when withMusic.</summary>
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

	/// <summary>Plays the music of that name, looped, in place of the music playing.</summary>
	public static void PlayMusic(string name, float volume = 1f)
	{
		ReleaseSources(StreamGroup.MUSIC);
		musicVolume = volume;
		PlaySound(name, StreamGroup.MUSIC, 1f, true);
	}

	/// <summary>Sets the volume of the music playing (reset when the music is released).</summary>
	public static void SetMusicVolume(float volume)
	{
		musicVolume = volume;
		ApplySettings();
	}

	/// <summary>Called by GameSettings when a switch changes: brings the sources to the new settings.</summary>
	internal static void ApplySettings()
	{
		foreach (var c in Channels())
			Apply(c);
	}

	static AudioSource Play(AudioClip clip, string name, StreamGroup group, float volume, bool loop, float pitch)
	{
		Channel c = GetFreeChannel(group);
		c.name = name;
		c.volume = volume < 0f ? 1f : volume;

		AudioSource source = c.source;
		source.Stop();
		source.clip = clip;
		source.loop = loop;
		source.pitch = pitch;
		source.outputAudioMixerGroup = null;
		Apply(c);
		source.Play();
		return source;
	}

	static void Apply(Channel c)
	{
		if (c.group == StreamGroup.MUSIC)
		{
			// the sounds switch silences the music too (the menu shows no music switch; the levels' mixer mutes it so)
			c.source.mute = !GameSettings.IsMusicEnabled() || !GameSettings.IsSoundsEnabled();
			c.source.volume = c.volume * musicVolume * GameSettings.GetMusicVol();
		}
		else
		{
			c.source.mute = !GameSettings.IsSoundsEnabled();
			c.source.volume = c.volume * GameSettings.GetSoundsVol();
		}
	}

	static void Free(Channel c)
	{
		c.source.Stop();
		c.source.clip = null;
		c.name = null;
	}

	static float Length(AudioClip clip, float pitch)
	{
		return clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f);
	}

	static Channel GetFreeChannel(StreamGroup group)
	{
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

	/// <summary>The pooled channels, forgetting them when their object is gone (a new one is made on the next sound).</summary>
	static List<Channel> Channels()
	{
		if (!host)
			channels.Clear();
		return channels;
	}
}
