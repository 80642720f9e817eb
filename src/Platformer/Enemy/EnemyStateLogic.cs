/*
 * The states an enemy's logic can be in, from Deactivated to Stopped.
 */
namespace Platformer.Enemy
{
    public enum EnemyStateLogic
    {
        Deactivated,
        Idle,
        SearchTarget,
        MoveToTarget,
        AttackTarget,
        Stopped,
    }
}//namespace
