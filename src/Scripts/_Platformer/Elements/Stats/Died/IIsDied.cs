/*
 * A read-only death flag, extended by IDiedHandler, ITargetForBomb and ITakeDamageHandler.
 */
namespace Platformer.Stats
{
    public interface IIsDied
    {
        bool IsDied { get; }
    }
}//namespace
