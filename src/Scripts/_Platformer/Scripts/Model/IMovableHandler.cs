/*
 * Reports a base speed and a speed increase for a movable object.
 */
namespace Platformer
{
	public interface IMovableHandler
	{
		float GetSpeed();
		float GetSpeedIncrease();
	}
}//namespace
