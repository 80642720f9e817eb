// An element of a pool that its spawner also drives each frame: IElementInPool + IUpdateLogicHandler
// (SpawnNearThePlayer keeps its EmergingCrystal children as these).
namespace Platformer.LevelLogic
{
    public interface IElemUpdLogicHandler : IElementInPool, IUpdateLogicHandler
    {
    }
}//namespace
