/*
 * Writes analytics events to the Unity console only, as the event kind followed by its data.
 */
using UnityEngine;

namespace FenveFen
{
	public enum AnalyticsEvents { PlayerAction, CheckPoint, LevelComplete, Custom }

	public static class AnalyticsManager
	{
		public static void LogEvent(AnalyticsEvents analyticsEvent, string data)
		{
			Debug.Log("Analytics " + analyticsEvent + ": " + data);
		}
	}
}
