/*
 * Chest tiers with explicit values. The member none is 0, so it is the default.
 */
namespace SpaceMap.Chests
{
	public enum ChestType
	{
		none      = 0,
		Basic     = 1,
		Rare      = 2,
		Heroic    = 3,
		Celestial = 4,
		Epic      = 5,
		Mythic    = 6
	}
}//namespacr
