/*
 * Combines IElementInPool and IUpdateHandler into one type with no members of its own.
 */
namespace Platformer.Enemy
{
    public interface IElemUpdateHandler : IElementInPool, IUpdateHandler
    {
    }
}//namespace
