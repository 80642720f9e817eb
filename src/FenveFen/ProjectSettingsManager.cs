/*
 * Holds project settings: an ad debug flag, Android provider parameters, an ad network order and
 * an analytics ID. The manager creates a container with these field defaults on first read and
 * returns the same one afterwards.
 */
using System;

namespace FenveFen
{
	[Serializable]
	public class ProjectSettingsContainer
	{
		[Serializable]
		public class ProviderSettings
		{
			public ProviderParams param;
			public string value;
		}

		public bool ads_manager_debug;
		public ProviderSettings[] android_provider_settings = new ProviderSettings[0];
		public AdNetwork[] providers_order = { AdNetwork.NeatPlug, AdNetwork.GoogleAds, AdNetwork.HomeAds };
		public string android_analytics_id = string.Empty;
	}

	public static class ProjectSettingsManager
	{
		private static ProjectSettingsContainer container;

		public static ProjectSettingsContainer settings
		{
			// Never returns null; the first read creates the container.
			get { return container ?? (container = new ProjectSettingsContainer()); }
		}
	}
}
