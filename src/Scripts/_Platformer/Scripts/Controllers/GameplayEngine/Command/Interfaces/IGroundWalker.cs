/*
 * Grounding callbacks for landing (optionally on a movable platform), being in the air, and
 * setting up the can't-walk state.
 */
namespace Platformer
{
	public interface IGroundWalker
	{
		void 		FallToTheGround(bool isMovablePlatform = false);
		void 		BeInTheAir();
		void        InitCanNotWalk();
	}
}//namespace
