/*
 * Progress steps with explicit values from 1 to 9. No member equals 0, so a default value matches
 * none of them.
 */
namespace SpaceMap
{
	public enum ProgresStates
	{	
		JunglePlanet = 1,
		IcePlanet = 2,
		Asteroid_1_start = 3,
		Asteroid_1_finish = 4,
		LavaPlanet = 5,
		WaterPlanet = 6,
		Asteroid_2_start = 7,
		Asteroid_2_finish = 8,
		StonePlanet = 9,
	}
}//namespacr
