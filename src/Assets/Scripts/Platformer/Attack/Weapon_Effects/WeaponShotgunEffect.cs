/*
 * Shotgun effect settings: hit and death visuals under the anchor without a tint, and tick damage
 * of 15 every 0.25 seconds for one second. Per-hit counting stuns targets whose health is low.
 */
using Platformer.Enemy;
using UnityEngine;

namespace Platformer.Attack
{
    public class WeaponShotgunEffect : MonoBehaviour, IUniqueAttack
    {
        [SerializeField()]
        GameObject energyAttackPrefab;
        [SerializeField()]
        GameObject energyDiePrefab;

        AttackType attackType = AttackType.Shotgun;

        /// <summary>
        /// Over the one-second duration this gives about four ticks, about 60 damage for a hit that
        /// is not refreshed.
        /// </summary>
        public float DOTDelay => 0.25f;

        public float DOTValue => 15;

        public AttackType AttackType => attackType;
        public float DurationEffect => 1f;

        public Color ColorAmmunition => new Color32(0xb2, 0xd6, 0xff, 0xff);

        public float AnimationSpeed => 0.6f;

        public bool ApplyAttackCounts(int atackCount, EnemyCore targetEntity)
        {
            // The threshold is DOTValue * 4 = 60, roughly the tick damage of one full effect.
            // Example: health 50 stuns for 1.5 seconds and resets the counter; health 80 returns
            // false and the counter keeps growing.
            if (targetEntity.statsSystem.CurrentHealth < DOTValue * 4)
            {
                targetEntity.SetStunned(1.5f, false);
                targetEntity.ShowStunnedEffect();
                return true;
            }
            return false;

        }

        public Color GetColorEntity()
        {
            return Color.clear;
        }

        public bool IsPlayDieAnimation()
        {
            return true;
        }

        public GameObject GetDieEffect(Transform spawnPosition)
        {
            return SpawnEffectPrefab(energyDiePrefab, spawnPosition);
        }

        public GameObject GetEffectOnAttack(Transform spawnPosition)
        {
            return SpawnEffectPrefab(energyAttackPrefab, spawnPosition);
        }

        /// <summary>
        /// True makes AttackEffectEntity call ApplyAttackCounts on every hit of this type.
        /// </summary>
        public bool IsEnabledPerAttack()
        {
            return true;
        }

        GameObject SpawnEffectPrefab(GameObject prefab, Transform spawnPosition)
        {
            var fireObject = Instantiate(prefab, spawnPosition);

            fireObject.transform.localPosition = Vector3.zero;
            fireObject.transform.localScale = spawnPosition.localScale;
            return fireObject;
        }
    }
}
