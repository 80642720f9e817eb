/*
 * Small helpers: a persistent random device ID kept in PlayerPrefs, case-insensitive enum parsing
 * and dictionary-to-text formatting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FenveFen
{
	public static class Utils
	{
		private const string UidKey = "fenvefen_uid";

		public static string GetUID()
		{
			string uid = PlayerPrefs.GetString(UidKey, string.Empty);
			if (string.IsNullOrEmpty(uid))
			{
				// Created only when none is stored, then reused; format "N" gives 32 hex digits
				// without hyphens.
				uid = Guid.NewGuid().ToString("N");
				PlayerPrefs.SetString(UidKey, uid);
				PlayerPrefs.Save();
			}
			return uid;
		}

		public static T ToEnum<T>(string value)
		{
			return (T)Enum.Parse(typeof(T), value, true);
		}

		public static string ConvertToString(Dictionary<string, string> dictionary)
		{
			// Example: pairs a=1 and b=2 give "{a: 1, b: 2}", in the dictionary's enumeration
			// order.
			return "{" + string.Join(", ", dictionary.Select(pair => pair.Key + ": " + pair.Value)) + "}";
		}
	}
}
