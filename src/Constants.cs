/*
 * Holds shared tuning values for the space levels: spawn and fly values, score caps, probability
 * tiers, bonus durations and x end values. It also holds a list of screen points converted to
 * world space.
 */
using System.Collections.Generic;
using UnityEngine;

public class Constants 
{
	/// <summary>
	/// The private constructor stops instances from being made; every member is static or const.
	/// </summary>
	private Constants()
	{
	}

	#region Player and Enemy

	/// <summary>
	/// Built from the main camera the first time this field is read, so later resolution or camera
	/// changes do not alter it. Order is bottom-left, bottom-right, top-right, top-left, then the
	/// middles of the left and right edges. Screen.height/2 is integer division, so a height of
	/// 1081 gives 540.
	/// </summary>
	public static readonly List<Vector2> SCREEN_POINTS = new List<Vector2>() 
	{
		Camera.main.ScreenToWorldPoint(new Vector2(0F, 0F)),
		Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, 0F)),
		Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height)),
		Camera.main.ScreenToWorldPoint(new Vector2(0F, Screen.height)),
		Camera.main.ScreenToWorldPoint(new Vector2(0F, Screen.height/2)),
		Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height/2))
	};

	#endregion
	
	#region Asteroids

	// asteroid fly time
	public const float ASTEROID_S_SPAWN_TIME = 2f;
	public const float ASTEROID_M_SPAWN_TIME = 3f;
	public const float ASTEROID_L_SPAWN_TIME = 4.5f;

	/// <summary>
	/// Fly values grow with asteroid size, from 7 for small to 8.6 for large.
	/// </summary>
	public const float ASTEROID_SMALL_FLYTIME = 7f;
	public const float ASTEROID_MEDIUM_FLYTIME = 7.8f;
	public const float ASTEROID_LARGE_FLYTIME = 8.6f;

	#endregion
	
	#region Level1
	public const float LEVEL_INTRO_FLY_TIME = 4f;
	public const int LEVEL1_MAX_SCORE = 100;
	/// <summary>
	/// Three probability tiers as fractions, rising by 0.1 each.
	/// </summary>
	public const float LOW_PROBABILITY = 0.2f;
	public const float MEDIUM_PROBABILITY = 0.3f;
	public const float HIGH_PROBABILITY = 0.4f;
	#endregion

	#region Mockingbids

	public const float MOCKINGBIDS_FLY_TIME = 15f;

	#endregion

	#region Level2 Asteroids

	/// <summary>
	/// Each later level lowers every asteroid spawn value by 0.3: small goes 5, 4.7, 4.4 from level
	/// 2 to level 4, and large goes 9.5, 9.2, 8.9.
	/// </summary>
	public const float ASTEROID_L2S_SPAWN_TIME = 5f;
	public const float ASTEROID_L2M_SPAWN_TIME = 6.6f;
	public const float ASTEROID_L2L_SPAWN_TIME = 9.5f;

	#endregion

	#region Level3

	public const float ASTEROID_L3S_SPAWN_TIME = 4.7f;
	public const float ASTEROID_L3M_SPAWN_TIME = 6.3f;
	public const float ASTEROID_L3L_SPAWN_TIME = 9.2f;

	#endregion

	#region Level4
	
	public const float ASTEROID_L4S_SPAWN_TIME = 4.4f;
	public const float ASTEROID_L4M_SPAWN_TIME = 6f;
	public const float ASTEROID_L4L_SPAWN_TIME = 8.9f;
	
	#endregion

	#region Level2 UFO

	/// <summary>
	/// UFO spawn values drop by 1 per level, from 20 down to 17.
	/// </summary>
	public const float UFO_LEVEL1_SPAWN_TIME = 20f;

	#endregion

	#region Level3 UFO

	public const float UFO_LEVEL2_SPAWN_TIME = 19f;

	#endregion

	#region Level3 UFO
	
	public const float UFO_LEVEL3_SPAWN_TIME = 18f;
	
	#endregion
	
	#region Level4 UFO
	
	public const float UFO_LEVEL4_SPAWN_TIME = 17f;
	
	#endregion

	#region Level2

	/// <summary>
	/// Score caps rise by 50 per level: 100, 150, 200, 250.
	/// </summary>
	public const int LEVEL2_MAX_SCORE  = 150;

	#endregion

	#region Level3

	public const int LEVEL3_MAX_SCORE = 200;

	#endregion

	#region Level4

	public const int LEVEL4_MAX_SCORE = 250;
	
	#endregion

	#region Level1 Active Space fly

	public const float SPACE_FLY_LEVEL1_STONE_S_SPAWN_TIME = 7f;
	public const float SPACE_FLY_LEVEL1_STONE_M_SPAWN_TIME = 10f;
	public const float SPACE_FLY_LEVEL1_STONE_L_SPAWN_TIME = 12f;

	public const float STONE_S_FLY_TIME = 3f;
	public const float STONE_M_FLY_TIME = 4f;
	public const float STONE_L_FLY_TIME = 6f;

	#endregion

	#region Bonuses

	public const float BONUSES_SPAWN_TIME = 10f;

	public const float BONUSES_END_VALUE_X = -11f;
	public const float DECORATIONS_FLY_END_VALUE_X = -16f;

	#region Bonuses Time

	public const float DOUBLE_FIRE_TIME = 5f;
	public const float SHIELD_TIME = 10f;
	public const float RAGE_ROCKETS_TIME = 5f;

	#endregion

	#endregion
}
