/*
 * Drives one boss computer through a charge cycle by using its StatsSystem health as a fill gauge.
 * SetReadyColbe lowers the flask and then the crane. ActivateComputer starts refilling health each
 * frame in Update. Below 45% the computer turns active, the brain rescans and the crane returns.
 * Near 100% the computer arms itself, opens its collider and, after one second, asks the brain to
 * attack with all active computers. Death closes the collider and, if the gauge had filled, lowers
 * the parts and resets the flags so the cycle can repeat. Start must run before death events,
 * because it caches the collider and subscribes the handler.
 */
namespace Platformer.Enemy
{
    using DG.Tweening;
    using UnityEngine;

    public class BigBossComputer : MonoBehaviour
    {
        [SerializeField]
        Transform colbeTran;

        [SerializeField]
        Transform craneTran;
        [SerializeField]
        float timeFillFullColbe = 4f;

        [SerializeField]
        float targetYCrane;

        [SerializeField]
        float targetYColbe;
        public int attackPlatformId;

        [SerializeField]
        BigBossWeaponController currentWeapon;

        [SerializeField]
        ParticleSystem aimParticle;
        public StatsSystem statsSystem;

        /// <summary>
        /// Crane's starting local Y, read in Start and used to return the crane once the computer
        /// turns active.
        /// </summary>
        float defYCrane;
        bool inActivation;
        bool isHalfActive;
        bool isFullFill;

        BoxCollider2D statsCollider;

        public bool isActive { get; private set; }

        /// <summary>
        /// Write-only link to the boss brain. It must be set before health passes 45% or the
        /// one-second attack fires, since both call into it.
        /// </summary>
        public BrainBigBoss brainBoss { private get; set; }

        void Start()
        {
            statsCollider = statsSystem.GetComponent<BoxCollider2D>();
            statsSystem.OnDied += this.StatsSystem_OnDied;
            defYCrane = craneTran.localPosition.y;
        }

        void Update()
        {
            if (inActivation)
            {
                // isHalfActive makes this branch run once per cycle, even though health keeps
                // rising past 45%.
                if (!isHalfActive && statsSystem.CurrentHealthPercent() < 0.45f)
                {
                    isHalfActive = true;
                    isActive = true;
                    brainBoss.ScanAllActive();
                    craneTran.DOLocalMoveY(defYCrane, 2f);
                }

                // Health of 0.99 counts as full, so rounding in the per-frame fill can't keep the
                // computer from arming.
                if (statsSystem.CurrentHealthPercent() > 0.99f)
                {
                    inActivation = false;
                    isFullFill = true;
                    colbeTran.DOLocalMoveY(targetYColbe, 2f);
                    statsSystem.RestoreHealth();
                    Invoke("AttackAllWeapons", 1f);
                    statsCollider.enabled = true;
                    aimParticle.Play();
                }

                // Adds deltaTime / timeFillFullColbe each frame, about 0.0042 at 60 fps with the
                // default 4, so filling from 0 to 1 takes about 4 seconds. This still runs on the
                // frame that inActivation is cleared.
                statsSystem.RestoreHealthPercent(Time.deltaTime / timeFillFullColbe);

                
            }
        }

        public float MaxHealth
        {
            get
            {
                return statsSystem.MaxHealth;
            }
            set
            {
                statsSystem.SetMaxHealth(value);
            }
        }
        public void SetReadyColbe()
        {
            statsSystem.SetCurrentHealth(0.5f);

            // The crane moves only after the flask's 5-second move completes, so the two motions
            // never overlap.
            colbeTran.DOLocalMoveY(0, 5f).OnComplete(() => {
                craneTran.DOLocalMoveY(targetYCrane, 4f);
            });
        }

        public void ActivateComputer()
        {
            this.inActivation = true;
        }

        public void StopActivateComputer()
        {
            this.inActivation = false;
            this.currentWeapon.Stop();
        }

        public void ScanAttackZone()
        {
            this.currentWeapon.StartScan();
        }

        /// <summary>
        /// With isActive, the weapon fires and StopAttack runs fireTime seconds later. Without it,
        /// the weapon is simply stopped.
        /// </summary>
        public void Attack(float fireTime)
        {
            if (isActive)
            {
                currentWeapon.Attack();
                Invoke("StopAttack", fireTime);
            }
            else
            {
                currentWeapon.Stop();
            }
        }

        void StopAttack()
        {
            currentWeapon.Stop();
        }

        void AttackAllWeapons()
        {
            brainBoss.AttackAllActive();
        }

        void StatsSystem_OnDied(StatsSystem statsSystem)
        {
            statsCollider.enabled = false;
            aimParticle.Stop();

            // The parts are lowered and the flags reset only after a full charge, so a death
            // before the gauge filled leaves the crane and flags as they were.
            if (isFullFill)
            {
                colbeTran.DOLocalMoveY(0, 2f).OnComplete(() => {
                    craneTran.DOLocalMoveY(targetYCrane, 2f);
                });

                this.isHalfActive = this.isActive = this.isFullFill = false;

                this.StopAttack();
            }
        }
    }
}
