/*
 * Defines an external link contract and a single-instance manager that keeps a list of such links
 * without duplicates.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FenveFen
{
	public interface IExternalLink
	{
		bool IsStatic { get; }
		void Show(bool param);
		void CreateLink();
		void DestroyLink();
	}

	public class ExternalLinksManager : MonoBehaviour
	{
		public static ExternalLinksManager Instance { get; private set; }

		private readonly List<IExternalLink> links = new List<IExternalLink>();

		private void Awake()
		{
			if (Instance && Instance != this)
			{
				// Only this duplicate component is removed; its GameObject stays.
				Destroy(this);
				return;
			}
			Instance = this;
		}

		private void OnDestroy()
		{
			// Cleared only by the registered instance, so a destroyed duplicate leaves it in
			// place.
			if (Instance == this) Instance = null;
		}

		public void AddLink(IExternalLink link)
		{
			if (!links.Contains(link)) links.Add(link);
		}

		public void DeleteLink(IExternalLink link)
		{
			links.Remove(link);
		}
	}
}
