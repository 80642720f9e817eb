/*
 * A query for whether an object needs updating. The physics, late and logic update interfaces all
 * extend it.
 */
namespace Platformer
{
	public interface IRequiredUpdateHandler
	{
		bool IsRequiredUpdate();
	}
}//namespace
