namespace FenveFen
{
	/// <summary>The ad networks. The names are read back from remote settings, so they are spelt as there.</summary>
	public enum AdNetwork { NeatPlug, GoogleAds, HomeAds }

	/// <summary>The ad networks' parameters; the names are the remote settings' keys.</summary>
	public enum ProviderParams
	{
		NEATPLUG_BANNER_ID,
		NEATPLUG_INTERSTITIAL_ID,
		GOOGLEADS_BANNER_ID,
		GOOGLEADS_INTERSTITIAL_ID,
		GOOGLEADS_REWARDED_ID,
		HOMEADS_BANNER_ID,
		HOMEADS_INTERSTITIAL_ID,
		HOMEADS_NATIVE_ID,
		HOMEADS_REWARDED_ID,
	}
}
