/*
 * Ice-planet turret fight. The turret dies when every drone in its pool has died, and it is then
 * blown away by a scripted rocket. On a fresh run, with spawn ID 0, InitTurret hooks the turret's
 * death and the pool's all-drones-dead event and spawns NumberOfDronesToKill drones. When every
 * drone has died, the turret kills itself, which stops spawning, unhooks the pool and starts the
 * rocket coroutine. With any other spawn ID, the turret counts as already dead: its pool is
 * destroyed and it disables itself.
 */
namespace Platformer.LevelLogic
{
    using System.Collections;
    using System.Collections.Generic;
    using DG.Tweening;
    using Platformer.Enemy;
    using FenveFen;
    using Spine.Unity;
    using UnityEngine;

    [RequireComponent(typeof(StatsSystem))]
    public class TurretControllIce : TurretCore
    {
        /// <summary>
        /// Duration of the rocket's last leg, flying toward the fixed target point.
        /// </summary>
        const float finalRocketMovementTime = 1.4f;

        [SerializeField]
        private Transform playerJumpPosition;

        [SerializeField]
        ParticleSystem smokeExplosion;

        /// <summary>
        /// Guards against running the death sequence twice and tells other code the turret is gone.
        /// </summary>
        [HideInInspector]
        public bool isTurredDead;

        [SerializeField]
        GameObject FinalRocket;

        [SerializeField]
        Transform finalRocketSpawn;

        [SerializeField]
        AudioClip rocetFallClip;

        [SerializeField]
        EdgeCollider2D colliderEnableinTurret;

        [Header("Enemies")]
        public EnemyFlyDronesPoolManager flyDronesPoolManager;

        [Header("Destroy")]
        [SerializeField]
        AudioClip turredDestroySound;

        [SerializeField]
        ParticleSystem smokeParticle;

        [SerializeField]
        ParticleSystem flameOnTurret;

        [SerializeField]
        ParticleSystem explosion;

        StatsSystem statsTurret;

        protected void Awake()
        {
            base.Awake();
            statsTurret = GetComponent<StatsSystem>();
        }

        /// <summary>
        /// The number of drones the pool is asked to activate, passed to ActivateDrone in
        /// InitTurret.
        /// </summary>
        public int NumberOfDronesToKill = 50;

        IEnumerator Start()
        {
            // The spawn ID is read only after two frames have ended.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            if (PlayerController.CurrentPlayer.statsPlayer.GetCurrSpawnID() == 0)
            {
                this.InitTurret();
            }
            else
            {
                isTurredDead = true;
                this.flyDronesPoolManager.DestroyThisPool();
                this.gameObject.SetActive(false);
            }
        }

        public override void InitTurret()
        {
            base.InitTurret();
            statsTurret.OnDied += this.StatsTurret_OnDied;
            statsTurret.RestoreHealth();
            this.colliderEnableinTurret.enabled = false;
            // The pool's all-drones-dead event feeds KillSelf, which raises OnDied and so reaches
            // StatsTurret_OnDied.
            this.flyDronesPoolManager.OnDieAllDrones += this.FlyDronesPoolManager_OnEndSpawnAllDrones;
            this.flyDronesPoolManager.ActivateDrone(NumberOfDronesToKill, true);
        }

        void FlyDronesPoolManager_OnEndSpawnAllDrones()
        {
            statsTurret.KillSelf();
        }

        void StatsTurret_OnDied(StatsSystem statsSystem)
        {
            if (isTurredDead)
            {
                return;
            }

            this.flyDronesPoolManager.IsSpawn = false;
            // The handler is removed before the rocket starts, so later pool events can't kill the
            // turret again.
            this.flyDronesPoolManager.OnDieAllDrones -= this.FlyDronesPoolManager_OnEndSpawnAllDrones;
            StartCoroutine(DestroyTurretWithRocket());
            this.isTurredDead = true;
        }

        IEnumerator DestroyTurretWithRocket()
        {
            Vector2 finalTargetPosition = new Vector2(20, 0);
            float distanceRocet = 0;

            // The rocket is spawned at the launch point and first sits there for one second.
            GameObject rocket = Instantiate(FinalRocket);
            rocket.transform.position = finalRocketSpawn.position;

            yield return new WaitForSeconds(1);

            Rigidbody2D rbRocket = rocket.GetComponent<Rigidbody2D>();

            
            // The first leg moves the rocket in its own local axes, mostly upward, until it is 2
            // units from the launch point, while torque spins it.
            while (Vector2.Distance(rocket.transform.position, finalRocketSpawn.position) < 2f)
            {
                distanceRocet = Vector2.Distance(rocket.transform.position, finalRocketSpawn.position);
                int velocityPower = distanceRocet > 5.5f ? 3 : 15;
                rocket.transform.Translate(1.2f * Time.deltaTime, velocityPower * Time.deltaTime, 0);
                rbRocket.AddTorque(2000 * Time.deltaTime);
                yield return null;
            }

            // The second leg moves along the rocket's local up axis. Speed is 9 per second until
            // the rocket is 4.5 units out, then 2 until it reaches 5.5. Example: at 3 units out it
            // moves 9 per second.
            while (Vector2.Distance(rocket.transform.position, finalRocketSpawn.position) < 5.5f)
            {
                distanceRocet = Vector2.Distance(rocket.transform.position, finalRocketSpawn.position);
                float power = distanceRocet > 4.5f ? 2 : distanceRocet > 1.5f ? 9 : distanceRocet > 1 ? 5 : 0;
                rocket.transform.Translate(0, power * Time.deltaTime, 0);

                rbRocket.AddTorque(500 * Time.deltaTime);
                yield return null;
            }

            // Gravity is turned on for the last leg.
            rbRocket.gravityScale = 1;
            float endTime = Time.time + finalRocketMovementTime;

            while (Time.time < endTime)
            {
                var currentTranPost = rocket.transform.position;
                // The rocket moves toward (20, 0) at 18 units per second for 1.4 seconds, so it
                // covers at most 25.2 units. It stops early if it gets there.
                rocket.transform.position = Vector2.MoveTowards(rocket.transform.position, finalTargetPosition, 18 * Time.deltaTime);
                // The Z angle comes from the angle between the old and new positions as vectors
                // from the world origin, minus 90.
                rocket.transform.eulerAngles = new Vector3(0, 0, Vector2.Angle(currentTranPost, rocket.transform.position) - 90);

                yield return null;
            }

            yield return null;
        }
    }
}
