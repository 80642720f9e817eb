/*
 * Wraps Play Games sign-in: Authenticate logs the outcome and forwards it to OnAuthenticateGPG,
 * while the helpers report sign-in state and network reachability.
 */
using System;
using GooglePlayGames;
using UnityEngine;

public static class GooglePlayGamesManager
{
	public static event Action<bool> OnAuthenticateGPG;

	public static void Authenticate()
	{
		PlayGamesPlatform.Instance.Authenticate(success =>
		{
			Debug.Log("Google Play Games sign-in: " + (success ? "signed in" : "not signed in"));
			if (OnAuthenticateGPG != null) OnAuthenticateGPG(success);
		});
	}

	public static bool IsAuthed()
	{
		return PlayGamesPlatform.Instance.IsAuthenticated();
	}

	public static bool IsInternetReady()
	{
		// This only reports that some network type is available, not that an internet request
		// would succeed.
		return Application.internetReachability != NetworkReachability.NotReachable;
	}
}
