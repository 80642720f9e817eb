/*
 * Serializable attack kinds with implicit values 0 through 9. Inserting a member shifts every
 * later value.
 */
namespace Platformer
{
	[System.Serializable]
	public enum AttackType
	{
		MachineGun = 0, 
		Shotgun,		//1
		Howitzer, 		//2
		Flamethrower,	//3
		LaserGun,		//4
		Accelerator,	//5
		
		None,			//6
		EnemyRange,		//7
		
		Melee,			//8
		
		Bombshell,		//9
	}
}//Platformer
