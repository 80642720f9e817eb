/*
 * Lets an object decide whether a given unique attack effect may damage it.
 */
using Platformer.Attack;

namespace Platformer.Stats
{
    public interface IPossibilityTakeDmg
    {
        bool IsPossibilityDamage(IUniqueAttack weaponEffect);
    }
}//namespace
