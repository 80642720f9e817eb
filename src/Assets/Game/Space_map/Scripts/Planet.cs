/*
 * Space-map planet whose conquered flag comes from its scene's saved done state; opening it also
 * shows the planet panel, and it has no miner.
 */
using UnityEngine;

namespace SpaceMap
{
	public class Planet : BasePlanet
	{		
		private void Start()
		{
			wasCouquered = SaveManager.IsPlanetDone(SceneToLoad);
		}

		public override void Open()
		{
			base.Open();
			GUIManager.Instance.botMidPanel.OpenPlanetElementOnPanel(SceneToLoad);
		}

		public override ObjectType GetObjectType()
		{
			return ObjectType.Planet;
		}

		public override Miner GetMiner()
		{
			return null;
		}
	}
}
