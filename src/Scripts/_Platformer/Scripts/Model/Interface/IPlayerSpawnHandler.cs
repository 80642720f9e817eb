/*
 * A spawn point that reports a crystal price and its save and default flags. It is notified when
 * the player starts there or has already been there.
 */
using Platformer;

namespace Platformer
{
    public interface IPlayerSpawnHandler
    {
        int   CrystalPrice  {get;}
        bool  IsSaveHere    {get;}
        bool  IsSpawnDefault{get;}

        void  ThePlayerStartedHere();
        void  ThePlayerWasAlreadyHere();
    }
}//namespace
