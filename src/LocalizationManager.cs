/*
 * Fixed English text table. GetString returns the stored text, or the key itself when there is no
 * entry.
 */
using System.Collections.Generic;

public static class LocalizationManager
{
	private static readonly Dictionary<string, string> strings = new Dictionary<string, string>
	{
		{ "victory", "Victory" },
		{ "defeat", "Defeat" },
		{ "loading", "Loading..." },
		{ "play_btn", "Play" },
		{ "btn_attack", "Attack" },
		{ "btn_restart", "Restart" },
		{ "push_openchest", "Your chest is ready to open!" },
	};

	public static string GetString(string key)
	{
		string text;
		// Example: "btn_attack" gives "Attack", while an unknown "foo" gives "foo"; a null key
		// throws.
		return strings.TryGetValue(key, out text) ? text : key;
	}
}
