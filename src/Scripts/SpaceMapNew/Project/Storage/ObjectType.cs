/*
 * The kinds of objects on the space map, with Planet at 0.
 */
namespace SpaceMap
{
	public enum ObjectType
	{
		Planet = 0,
		Satelite,
		Asteroids,
		Spaceship
	}
}//namespacr
