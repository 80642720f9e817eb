/*
 * Laser gun effect settings: a two-second tint and an attached visual, with no tick damage and no
 * per-hit counting. Unlike the accelerator, its death visual is parented to the anchor and has no
 * timed removal.
 */
using Platformer.Enemy;
using UnityEngine;

namespace Platformer.Attack
{

    public class WeaponLasergunEffect : MonoBehaviour, IUniqueAttack
    {
        [SerializeField()]
        GameObject iceAttackPrefab;
        [SerializeField()]
        GameObject iceDiePrefab;

        AttackType attackType = AttackType.LaserGun;
        Color entityColor = new Color32(0x71, 0xc4, 0xff, 0xff);

        public float DOTDelay => 0;

        /// <summary>
        /// A zero value makes the effect visual only: EffectAction just waits out the timer.
        /// </summary>
        public float DOTValue => 0;

        public float DurationEffect => 2;

        public AttackType AttackType => attackType;
        public Color ColorAmmunition => new Color32(0x22, 0xd1, 0xff, 0xff);

        public float AnimationSpeed => 0.3f;

        public bool ApplyAttackCounts(int atackCount, EnemyCore targetEntity)
        {
            return true;
        }

        public Color GetColorEntity()
        {
            return entityColor;
        }

        public bool IsPlayDieAnimation()
        {
            return false;
        }

        /// <summary>
        /// Nothing here destroys it; AttackEffectEntity removes it after death when the enemy
        /// object is kept.
        /// </summary>
        public GameObject GetDieEffect(Transform spawnPosition)
        {
            var effectObject = Instantiate(iceDiePrefab, spawnPosition);

            effectObject.transform.localPosition = Vector3.zero;
            effectObject.transform.localScale = spawnPosition.localScale;

            return effectObject;
        }

        public GameObject GetEffectOnAttack(Transform spawnPosition)
        {
            var effectObject = Instantiate(iceAttackPrefab, spawnPosition);

            effectObject.transform.localPosition = Vector3.zero;
            effectObject.transform.localScale = spawnPosition.localScale;

            return effectObject;
        }

        public bool IsEnabledPerAttack()
        {
            // False means attackCount stays at zero for this effect.
            return false;
        }
    }
}
