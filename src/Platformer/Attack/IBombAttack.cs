/*
 * A poolable bomb attack, applied to a target together with a 2D raycast hit.
 */
using Platformer;

namespace Platformer.Attack
{
    public interface IBombAttack: IElementInPool
    {
        void Apply(ITargetForBomb target, UnityEngine.RaycastHit2D targetHit);
    }
}//namespacr
