/*
 * Lists the game's scenes as an enum whose values start at 0 and rise by one per member. The
 * trailing comments on the later entries record each value, so any reordering has to keep those
 * comments in step.
 */
namespace FenveFen
{
	public enum Scenes
	{
		InitScene = 0,
		OBTAVEL_Splash,
		Push,
		MainMenu,
		Sample,
		SpaceMapNew,
		SpaceShooter,
		SpaceFly,
		/// <summary>
		/// These three members take 8, 9 and 10. Removing any member above IcePlanet_Start would
		/// shift every later value, for example IcePlanet_Start from 11 to 10.
		/// </summary>
		____emptySlot,
		____emptySlot2,
		____emptySlot3,
		IcePlanet_Start,				//11
		IcePlanet_Turret,			 	//12
		IcePlanet_BunkerPart1,		 	//13
		IcePlanet_Part2,				//14
		IcePlanet_BunkerBoss,			//15
		StonePlanet_Boss,				//16
		JunglePlanet_Forest,			//17
		JunglePlanet_Cave,				//18
		RateMeSpaceDogs,				//19
		LavaPlanet_Start,				//20
		JunglePlanet_Tree,				//21
		LavaPlanet_Part2,				//22
		LavaPlanet_Boss,				//23
		JunglePlanet_BossFight,			//24
		WaterPlanet_Start,  			//25
		WaterPlanet_Part2,				//26
		WaterPlanet_Boss,				//27
		StonePlanet_Outdoors,			//28
		StonePlanet_Underground,		//29
		ComicStoryPart1_8,				//30
		ComicStoryPart9_15,				//31
		ComicStoryFinal1,				//32
		ComicStoryFinal2,				//33
		JunglePlanet_FinalComic,		//34
		LavaPlanet_FinalComic,			//35
		IcePlanet_FinalComic,			//36
		StonePlanet_FinalComic,			//37
		SpaceFlyComics,					//38
		WaterPlanet_Final,				//39
	}
}//FenveFen
