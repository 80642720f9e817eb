/*
 * Boss-fight turret. InitTurret enlarges the boss camera, subscribes to the Sprute boss's death,
 * shows a cancel button that calls ExitTurret, and starts bullets. ActivateDrones adds 80 drones
 * after 2 s. The fight ends in one of three ways: the turret's own StatsSystem dies, the boss
 * dies, or cancel is pressed. Each path reaches ExitTurretDestroy, which unsubscribes from the
 * boss, restores default params and hides the cancel button.
 */
using UnityEngine;
using Platformer.Enemy;

namespace Platformer.LevelLogic
{
    [RequireComponent(typeof(StatsSystem))]
    public class TurretControllerWaterBoss : TurretCore
    {
        [SerializeField] private EnemyFlyDronesPoolManager dronesManager        = null;
        [SerializeField] private ParticleSystem            destroyParticle      = null;
        [SerializeField] private ParticleSystem            destroyExplosion     = null;
        [SerializeField] private AudioClip                 explosionSound       = null;
        [SerializeField] private BossSpruteLogic           spruteBoss           = null;

        public StatsSystem statsSystem { get; set; }

        /// <summary>
        /// The new keyword hides the base Awake, so base.Awake is called explicitly to keep the
        /// base setup.
        /// </summary>
        protected new void Awake()
        {
            base.Awake();

            statsSystem = GetComponent<StatsSystem>();
            statsSystem.OnDied += OnDestroyTurret;
        }

        public void OnDestroyTurret(StatsSystem obj)
        {
            destroyParticle.Play();
            destroyExplosion.Play();
            dronesManager.DeactivateAllDrones(false, 0f);

            AudioPlatformer.Instance.PlaySoundShortAtPoint(explosionSound, AudioPlatformer.AudioGroups.Effect, transform.position, 1f);

            // The 1 s delay lets the destruction effects and explosion sound play before the
            // turret is exited.
            Invoke("ExitTurretDestroy", 1f);
        }

        public void OnSpruteDie(StatsSystem obj)
        {
            ExitTurret();
        }

        private void ExitTurretDestroy()
        {
            // Removes the handler added in InitTurret so the next InitTurret does not subscribe it
            // twice.
            spruteBoss.statsSystem.OnDied -= OnSpruteDie;
            SetDefaultParams();

            PlatformerUI.Instance.HideCancelButton();
        }

        /// <summary>
        /// Uses the input angle unchanged instead of the base calculation.
        /// </summary>
        protected override float CalculateAngle(float inputAngle)
        {
            return inputAngle;
        }

        public override void InitTurret()
        {
            base.InitTurret();

            spruteBoss.SetCameraBigSize();
            spruteBoss.statsSystem.OnDied += OnSpruteDie;

            PlatformerUI.Instance.ShowCancelButton(ExitTurret, true);

            ActivateBullets();
        }

        public void ActivateDrones()
        {
            // Invoked by name, so the 80 drones appear 2 s after this call.
            Invoke("InitSpawnDrones", 2f);
        }

        private void InitSpawnDrones()
        {
            dronesManager.ActivateDrone(80, true);
        }

        public void ExitTurret()
        {
            // Boss death and cancel do not pass through OnDestroyTurret, so drones are cleared
            // here before the shared exit.
            dronesManager.DeactivateAllDrones(false, 0f);

            ExitTurretDestroy();
        }
    }
}
