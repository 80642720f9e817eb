/*
 * A wall segment destroyed through its StatsSystem, which accepts damage only from attacks of one
 * configured type and only while the segment's first sprite is on screen. When it dies, it fades
 * its sprites, asks the next linked segment to kill itself and shakes the camera. It then either
 * shifts the blocking collider's x offset to open the way further or, on the last segment, removes
 * that collider entirely.
 */
using DG.Tweening;
using UnityEngine;

namespace Platformer.LevelLogic
{
    [RequireComponent(typeof(StatsSystem))]
    public class CrushedWall : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer[] mainRenders;

        [SerializeField]
        private CrushedWall nextCrushedWall;


        [SerializeField]
        private AttackType weaponType;


        [SerializeField]
        private BoxCollider2D blockWay;

        [SerializeField]
        private float nextOffsetBlockWay;

        [SerializeField]
        private bool isLastPart;

        public StatsSystem _StatsSystem { get; private set; }

        void Awake()
        {
            _StatsSystem = GetComponent<StatsSystem>();
            _StatsSystem.OnDied += StatsSystem_OnDied;

            // This damage filter is handed to StatsSystem as a delegate. A null attack or an
            // attack of any other type is refused, and mainRenders must have at least one entry.
            _StatsSystem.IsPossibilityDamage = IsPossibilityDamage;

        }

        public void StatsSystem_OnDied(StatsSystem statsSystem)
        {
            foreach (var item in mainRenders)
            {
                item.DOFade(0f, 1.1f);
            }

            if (nextCrushedWall)
            {
                nextCrushedWall._StatsSystem.KillSelf();
            }

            Camera.main.GetComponent<CameraPlatformer>().ShakeExplosion(transform.position, 0.5f);

            if (isLastPart)
            {
                Destroy(blockWay.gameObject);
            }
            else
            {
                blockWay.offset = new Vector2(nextOffsetBlockWay, blockWay.offset.y);
            }
        }
        public bool IsPossibilityDamage(Platformer.Attack.IUniqueAttack weaponEffect)
        {
            if (!mainRenders[0].isVisible)
            {
                return false;
            }

            if (weaponEffect != null && weaponEffect.AttackType == weaponType)
            {
                return true;
            }

            return false;
        }
    }
}
