/*
 * Turret that starts a drone wave of NumberOfDronesToKill drones when InitTurret runs. When the
 * pool manager reports all drones dead, it restores the turret's default params and opens the
 * final door. WaitEndSpawnDrones runs alongside as a watchdog: once the pool can spawn no more, it
 * waits 7 s and deactivates any drones still left. The turret itself cannot be damaged.
 */
using System.Collections;
using UnityEngine;
using Platformer.Enemy;
using Platformer.Stats;
using Platformer.Attack;

namespace Platformer.LevelLogic
{
    public class TurretControllWater : TurretCore, IIsDied, ITakeDamageHandler
    {
        [SerializeField] protected WaterPlanetMoovableDoor finalDoor = null;
        [Header("Enemies")]
        public EnemyFlyDronesPoolManager flyDronesPoolManager;
        public int NumberOfDronesToKill = 50;

        public override void InitTurret()
        {
            base.InitTurret();
            flyDronesPoolManager.OnDieAllDrones += FlyDronesPoolManager_OnDieAllDrones;
            flyDronesPoolManager.ActivateDrone(NumberOfDronesToKill, true);
            // Started by name so that FlyDronesPoolManager_OnDieAllDrones can stop it by the same
            // name.
            StartCoroutine("WaitEndSpawnDrones");
        }

        protected void FlyDronesPoolManager_OnDieAllDrones()
        {
            // Stopping the watchdog first keeps it from deactivating drones after the wave has
            // already been won.
            StopCoroutine("WaitEndSpawnDrones");
            SetDefaultParams();
            finalDoor.OpenDoorInAnyCase();
        }

        #region Интерфейсы

        /// <summary>
        /// Reports itself as never dead and absorbs every hit with 0 damage.
        /// </summary>
        public bool IsDied => false;

        public bool IsCanTakeMeleeDamage => false;

        public float TakeDamage(float damageAmount, IUniqueAttack attackEffectComponent = null)
        {
            return 0f;
        }

        public float TakeDamagePercent(float damagePercentMaxHP)
        {
            return 0f;
        }

        public int GetUniqueID()
        {
            return gameObject.GetInstanceID();
        }

        #endregion

        private IEnumerator WaitEndSpawnDrones()
        {
            // MaxValue keeps the exit test false until some frame has seen spawning still
            // possible. If that never happens, the loop never exits.
            float timeExit = float.MaxValue;
            while (true)
            {
                yield return new WaitForEndOfFrame();

                if (flyDronesPoolManager.IsCanSpawnMore())
                {
                    // The deadline moves forward every frame while spawning continues. If spawning
                    // is last possible at t = 30, the deadline is 37, and drones are cleared on
                    // the first frame after 37.
                    timeExit = Time.time + 7f;
                    continue;
                }

                if (Time.time > timeExit)
                {
                    flyDronesPoolManager.DeactivateAllDrones(false, 0f);
                    yield break;
                }
            }
        }
    }
}
