/*
 * A callback for objects that react when the scene is switched.
 */
namespace Platformer
{
	public interface IOnSwitchScene
	{
		void OnSwitchScene();
	}
}//namespace
