/*
 * Receives notifications when an object becomes visible or invisible.
 */
namespace Platformer
{
	public interface IVisibleHandler
	{
		void BecameInvisible();
		void BecameVisible();
	}
}//namespace
