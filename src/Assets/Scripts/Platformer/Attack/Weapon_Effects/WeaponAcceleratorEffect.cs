/*
 * Accelerator effect settings for AttackEffectEntity: a two-second tint and an attached visual,
 * with no periodic damage and no per-hit counting. Its death visual is placed at the anchor's
 * world position and rotation without a parent and removes itself after three seconds.
 */
using Platformer.Enemy;
using UnityEngine;

namespace Platformer.Attack
{
    public class WeaponAcceleratorEffect : MonoBehaviour, IUniqueAttack
    {
        [SerializeField()]
        GameObject attackPrefab;
        [SerializeField()]
        GameObject diePrefab;

        AttackType attacktype = AttackType.Accelerator;
        Color attackColor = new Color32(0xf0, 0xb9, 0xff, 0xff);

        public float DOTDelay => 0;

        /// <summary>
        /// A zero value means EffectAction never deals tick damage for this effect.
        /// </summary>
        public float DOTValue => 0;

        public float DurationEffect => 2;

        public AttackType AttackType => attacktype;

        public Color ColorAmmunition => new Color32(0xcb, 0x67, 0xff, 0xff);

        public float AnimationSpeed => 1f;

        /// <summary>
        /// Not reached from AttackEffectEntity, since IsEnabledPerAttack returns false.
        /// </summary>
        public bool ApplyAttackCounts(int atackCount, EnemyCore targetEntity)
        {
            return true;
        }

        public Color GetColorEntity()
        {
            return attackColor;
        }

        public bool IsPlayDieAnimation()
        {
            return false;
        }

        public GameObject GetDieEffect(Transform spawnPosition)
        {
            var effectObject = Instantiate(diePrefab, spawnPosition.position, spawnPosition.rotation);
            effectObject.transform.localScale = spawnPosition.localScale;

            // Timed removal; AttackEffectEntity may also destroy it after death when the enemy
            // object is kept.
            Destroy(effectObject, 3f);
            return effectObject;
        }

        public GameObject GetEffectOnAttack(Transform spawnPosition)
        {
            // Parented to the anchor and reset to its origin so the visual follows the enemy.
            var effectObject = Instantiate(attackPrefab, spawnPosition);

            effectObject.transform.localPosition = Vector3.zero;
            effectObject.transform.localScale = spawnPosition.localScale;

            return effectObject;
        }

        public bool IsEnabledPerAttack()
        {
            return false;
        }
    }
}
