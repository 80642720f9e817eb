/*
 * A bomb target that reports the position to attack and, through IIsDied, whether it has died.
 */
using UnityEngine;


namespace Platformer
{
    public interface ITargetForBomb: Platformer.Stats.IIsDied
    {
        Vector3 GetPositionForAttack();
    }   
}//namespace
