/*
 * A do-nothing IUniqueAttack: type None, zero delay, duration and DOT value, white ammunition
 * colour, animation speed 1, and no die or attack effect objects. AttackEffectDOT ignores effects
 * of type None, so weapons carrying this deal only their plain damage.
 */
using Platformer.Enemy;
using Platformer.Attack;
using UnityEngine;
namespace Platformer
{
    public class AttackEffectEmpty : MonoBehaviour, IUniqueAttack
    {
        public AttackType AttackType
        {
            get
            {
                return AttackType.None;
            }
        }
        public float DOTDelay { get { return 0; } }
        public float DurationEffect { get { return 0; } }
        public float DOTValue { get { return 0; } }
        public Color ColorAmmunition
        {
            get
            {
                return Color.white;
            }
        }

        public float AnimationSpeed
        {
            get
            {
                return 1;
            }
        }


        /// <summary>
        /// Returns true whatever the count or target.
        /// </summary>
        public bool ApplyAttackCounts(int atackCount, EnemyCore targetEntity)
        {
            return true;
        }

        public Color GetColorEntity()
        {
            return Color.clear;
        }

        public GameObject GetDieEffect(Transform spawnPosition)
        {
            return null;
        }

        public GameObject GetEffectOnAttack(Transform spawnPosition)
        {
            return null;
        }

        public bool IsEnabledPerAttack()
        {
            return false;
        }

        public bool IsPlayDieAnimation()
        {
            return false;
        }
    }
}
