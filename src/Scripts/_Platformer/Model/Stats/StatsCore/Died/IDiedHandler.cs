/*
 * Adds a KillSelf action on top of the IIsDied death flag.
 */
namespace Platformer.Stats
{
    public interface IDiedHandler : IIsDied
    {
        void KillSelf ();
    }
}//namespace
