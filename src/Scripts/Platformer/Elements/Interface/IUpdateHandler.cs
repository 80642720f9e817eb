namespace Platformer
{
	// An element ticked by an update manager (UpdateManager, PoolManager) instead of its own Update:
	// while it is alive, RendererUpdate and UpdateLogic each frame, UpdatePhisic each physics step, when it requires update.
	public interface IUpdateHandler : INowAliveHandler, IUpdateLogicHandler, IUpdatePhisicHandler, IRendererUpdateHandler
	{
	}
}//namespace
