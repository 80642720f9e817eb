/*
 * A single renderer update hook.
 */
namespace Platformer
{
	public interface IRendererUpdateHandler
	{
		void RendererUpdate(); 
	}
}//namespace
