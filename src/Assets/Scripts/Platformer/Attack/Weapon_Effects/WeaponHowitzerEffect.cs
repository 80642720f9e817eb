/*
 * Howitzer effect settings: a two-second tint with tick damage of 5 every 0.3 seconds, hit and
 * death visuals spawned under the anchor, and no per-hit counting.
 */
using Platformer.Enemy;
using UnityEngine;

namespace Platformer.Attack
{
    public class WeaponHowitzerEffect : MonoBehaviour, IUniqueAttack
    {
        [SerializeField()]
        GameObject fireAttackPrefab;
        [SerializeField()]
        GameObject fireDiePrefab;

        AttackType attackType = AttackType.Howitzer;
        Color attackColor = new Color32(0x80, 0xff, 0x8c, 0xff);

        /// <summary>
        /// With a two-second duration this yields about six ticks, roughly 30 damage, after a
        /// single hit; each new hit resets the timer and adds more ticks.
        /// </summary>
        public float DOTDelay => 0.3f;

        public float DOTValue => 5;

        public AttackType AttackType => attackType;
        public float DurationEffect => 2;

        public Color ColorAmmunition => Color.green;

        public float AnimationSpeed => 0.6f;

        /// <summary>
        /// Only reached when IsEnabledPerAttack is true, which it is not here.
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

        public bool IsEnabledPerAttack()
        {
            return false;
        }

        /// <summary>
        /// Same spawning as the other weapon effects: a child of the anchor at its origin, with the
        /// anchor's local scale.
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
