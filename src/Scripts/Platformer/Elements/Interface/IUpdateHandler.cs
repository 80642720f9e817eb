/*
 * Combines the alive check and the logic, physics and renderer update handlers into one interface.
 */
namespace Platformer
{
	public interface IUpdateHandler : INowAliveHandler, IUpdateLogicHandler, IUpdatePhisicHandler, IRendererUpdateHandler
	{
	}
}//namespace
