/*
 * Machine gun effect settings with no tint, no visuals and no tick damage: GetColorEntity returns
 * Color.clear and both spawn methods return null.
 */
using Platformer.Enemy;
using UnityEngine;

namespace Platformer.Attack
{
    public class WeaponMachinegunEffect : MonoBehaviour, IUniqueAttack
    {
        /// <summary>
        /// Never assigned, so AttackType returns the enum's default zero value.
        /// </summary>
        AttackType attackType;

        public float DOTDelay => 0;

        public float DOTValue => 0;

        public AttackType AttackType => attackType;
        public float DurationEffect => 2;

        public Color ColorAmmunition => new Color32(0xed, 0xb7, 0x19, 0xff);

        public float AnimationSpeed => 2;

        public bool ApplyAttackCounts(int atackCount, EnemyCore targetEntity)
        {
            return true;
        }

        /// <summary>
        /// Color.clear tells AttackEffectEntity to leave the renderer color unchanged.
        /// </summary>
        public Color GetColorEntity()
        {
            return Color.clear;
        }

        public bool IsPlayDieAnimation()
        {
            return true;
        }

        /// <summary>
        /// A null result leaves AttackEffectEntity with no death visual to remove later.
        /// </summary>
        public GameObject GetDieEffect(Transform spawnPosition)
        {
            return null;
        }

        /// <summary>
        /// Null means no hit visual is attached; AttackEffectEntity only destroys currentEffect
        /// when it is not null.
        /// </summary>
        public GameObject GetEffectOnAttack(Transform spawnPosition)
        {
            return null;
        }

        public bool IsEnabledPerAttack()
        {
            return false;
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
