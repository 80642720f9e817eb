/*
 * Reports whether an object is currently alive. IElementInPool extends it.
 */
namespace Platformer
{
	public interface INowAliveHandler
	{
		bool 		IsNowAlive();
	}
}//namespace
