/*
 * Marker interface that joins the pool-element and update-logic contracts into one type and adds
 * no members.
 */
namespace Platformer.LevelLogic
{
    public interface IElemUpdLogicHandler : IElementInPool, IUpdateLogicHandler
    {
    }
}//namespace
