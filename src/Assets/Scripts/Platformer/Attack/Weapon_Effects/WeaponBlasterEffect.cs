/*
 * Flamethrower-type effect settings: a two-second tint with tick damage of 8 every 0.5 seconds.
 * Hit and death visuals are both spawned as children of the anchor by SpawnEffectPrefab.
 */
using Platformer.Enemy;
using UnityEngine;

namespace Platformer.Attack
{
    public class WeaponBlasterEffect : MonoBehaviour, IUniqueAttack
    {
        [SerializeField()]
        GameObject fireAttackPrefab;
        [SerializeField()]
        GameObject fireDiePrefab;

        AttackType attackType = AttackType.Flamethrower;
        Color attackColor = new Color32(0xff, 0xb4, 0xb4, 0xff);

        /// <summary>
        /// Together with a DurationEffect of 2, this gives about three ticks (24 damage) for a hit
        /// that is not followed by another.
        /// </summary>
        public float DOTDelay => 0.5f;

        public float DOTValue => 8;

        public AttackType AttackType => attackType;
        public float DurationEffect => 2;

        public Color ColorAmmunition => new Color32(0xff, 0xcd, 0x64, 0xff);

        public float AnimationSpeed => 0.2f;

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
            return true;
        }

        public GameObject GetDieEffect(Transform spawnPosition)
        {
            return SpawnEffectPrefab(fireDiePrefab, spawnPosition);
        }

        public GameObject GetEffectOnAttack(Transform spawnPosition)
        {
            return SpawnEffectPrefab(fireAttackPrefab, spawnPosition);
        }

        /// <summary>
        /// No per-hit counting, so AttackEffectEntity never calls ApplyAttackCounts for this
        /// effect.
        /// </summary>
        public bool IsEnabledPerAttack()
        {
            return false;
        }

        /// <summary>
        /// Parents the instance to the anchor, zeroes its local position and copies the anchor's
        /// local scale onto it.
        /// </summary>
        GameObject SpawnEffectPrefab(GameObject prefab, Transform spawnPosition)
        {
            var fireObject = Instantiate(prefab, spawnPosition);

            fireObject.transform.localPosition = Vector3.zero;
            fireObject.transform.localScale = spawnPosition.localScale;
            return fireObject;
        }
    }
}
