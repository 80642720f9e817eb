/*
 * The loot a chest can hold. Crystals is 0, so it is the default value.
 */
namespace SpaceMap.Chests
{
	public enum LootType
	{
		Crystals = 0,
		Heals,
		Grenades,
		Empty
	}
}//namespacr
