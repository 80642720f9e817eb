/*
 * Lets a separate collider act as a damage target for a parent StatsSystem. Death state, melee
 * eligibility and the unique ID come straight from the parent. Both damage calls scale the amount
 * by damageMultiplier before passing it on, so 10 damage with a multiplier of 2 reaches the parent
 * as 20.
 */
using Platformer.Attack;
using UnityEngine;

namespace Platformer.Stats
{
    public class StatsChildCollider : MonoBehaviour, IIsDied, ITakeDamageHandler
    {
        public StatsSystem parentStats;
        public float damageMultiplier = 1;

        public bool IsDied => parentStats.IsDied;

        public bool IsCanTakeMeleeDamage => parentStats.IsCanTakeMeleeDamage;

        public int GetUniqueID()
        {
            return parentStats.GetUniqueID();
        }

        public float TakeDamagePercent(float damagePercentMaxHP)
        {
            return parentStats.TakeDamagePercent(damagePercentMaxHP * damageMultiplier);
        }

        public float TakeDamage(float damageAmount, IUniqueAttack attackEffectComponent = null)
        {
            return parentStats.TakeDamage(damageAmount * damageMultiplier, attackEffectComponent);
        }
    }
}
