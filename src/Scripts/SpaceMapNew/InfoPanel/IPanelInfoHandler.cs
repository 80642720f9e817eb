/*
 * Supplies what an info panel shows for a space map object: its type, conquered state, target
 * scene, name, icons, miner and indicators.
 */
using UnityEngine;
using FenveFen;

namespace SpaceMap
{
	public interface IPanelInfoHandler
	{
		ObjectType GetObjectType();
		
		bool IsWasConquered();
		Scenes GetTargetScene();
		string GetName();
		Sprite GetIcon();
		Sprite GetInfoIcon1();
		Sprite GetInfoIcon2();
		Miner GetMiner();
		PlanetUIIndicators GetIndicators();
	}
}//namespacr
