// An element of a pool that its spawner also drives each frame in full: IElementInPool + IUpdateHandler
// (the enemies: EnemyCore; their pools and spawners activate them and run their updates).
namespace Platformer.Enemy
{
    public interface IElemUpdateHandler : IElementInPool, IUpdateHandler
    {
    }
}//namespace
