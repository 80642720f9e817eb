using UnityEngine;

namespace FenveFen
{
	public enum AnalyticsEvents { PlayerAction, CheckPoint, LevelComplete, Custom }

	/// <summary>The game's analytics events: they are logged.</summary>
	public static class AnalyticsManager
	{
		public static void LogEvent(AnalyticsEvents analyticsEvent, string data)
		{
			Debug.Log("Analytics " + analyticsEvent + ": " + data);
		}
	}
}
