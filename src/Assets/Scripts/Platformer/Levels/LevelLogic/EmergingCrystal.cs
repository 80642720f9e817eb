/*
 * A pooled crystal that sinks and shrinks as it takes damage. The StatsSystem on scaleTransform
 * drives it. Damage sets target scale and height from the health fraction, and UpdateLogic eases
 * the transforms toward those targets each tick. Death snaps the crystal to its sunken height and
 * disables it. Deactivate works by dealing damage instead of disabling directly, and Activate
 * resets the targets so the crystal grows back.
 */
namespace Platformer.LevelLogic
{
    using System;
    using DG.Tweening;
    using Platformer.Enemy;
    using UnityEngine;

    public class EmergingCrystal : MonoBehaviour, IElemUpdLogicHandler, IElementInPool, INowAliveHandler
    {
        [SerializeField]
        Transform scaleTransform;

        [SerializeField]
        Transform piloneSpriteTran;

        [SerializeField]
        SpriteRenderer lavaSpot;

        [SerializeField]
        AudioClip destroySound;

        [SerializeField]
        float distanceY;

        [SerializeField]
        bool isActivateOnAwake;

        StatsSystem statsSystem;
        Tween punchTween;
        Vector3 nextPilonePosition;
        Vector3 nextLocalScale;

        void Awake()
        {
            statsSystem = scaleTransform.GetComponent<StatsSystem>();
            statsSystem.OnTakeDamage += this.StatsSystem_OnTakeDamage;
            statsSystem.OnDied += this.StatsSystem_OnDied;

            // A crystal that starts activated is shown fully emerged at local (0, 0, 0). Otherwise
            // it keeps its scene height.
            if (isActivateOnAwake)
            {
                piloneSpriteTran.localPosition = Vector3.zero;
            }

            this.nextPilonePosition = piloneSpriteTran.localPosition;
            // The target x and z of scale, and the x of the height target, come from these
            // starting values and are never changed later.
            this.nextLocalScale = scaleTransform.localScale;
        }

        // …………………………………………………………………………………………

        #region IElemUpdLogicHandler Impl

        public bool IsRequiredUpdate()
        {
            return true;
        }

        public void UpdateLogic()
        {
            // Scale moves toward its target at 1 unit per second and height at 4 units per second,
            // so a hit shows up over several frames.
            scaleTransform.localScale = Vector3.MoveTowards(this.scaleTransform.localScale, nextLocalScale, Time.deltaTime );
            piloneSpriteTran.localPosition = Vector3.MoveTowards(this.piloneSpriteTran.localPosition, nextPilonePosition,  Time.deltaTime * 4);
        }

        #endregion

        // …………………………………………………………………………………………

        void StatsSystem_OnTakeDamage(StatsSystem.DamageEventHandler damageEventHandler)
        {
            if (punchTween == null)
            {
                // The punch tween is made once with autokill off so it can be restarted on later
                // hits instead of stacking new tweens.
                punchTween = piloneSpriteTran.DOPunchRotation(Vector3.forward * 7, 0.5f).SetAutoKill(false);
            }
            else
            {
                punchTween.Restart();
            }

            nextLocalScale.y = statsSystem.CurrentHealthPercent();

            // Crystals below 30% health are finished off at once, so a crystal never stands at a
            // very small scale.
            if (nextLocalScale.y < 0.3f)
            {
                nextLocalScale.y = 0f;
                statsSystem.KillSelf();
            }

            // Example: distanceY 2 at 60% health gives scale y 0.6 and height -0.8. At 25% health
            // it gives scale 0 and height -2.
            nextPilonePosition.y = -distanceY * (1 - nextLocalScale.y);
        }

        // …………………………………………………………………………………………

        #region IElementInPool Impl

        public bool IsNowAlive()
        {
            // If reading the object throws, the crystal is reported as not alive.
            try
            {
                return gameObject.activeSelf;
            }
            catch
            {
            }

            return false;
        }

        public void Activate(Vector3 spawnPosition, bool isAgression = false)
        {
            gameObject.SetActive(true);

            this.transform.position = spawnPosition;
            // Each spawn gets a random tilt between -15 and 15 degrees.
            this.transform.eulerAngles = Vector3.forward * UnityEngine.Random.Range(-15f, 15f);

            statsSystem.RestoreHealth();

            // Resetting the targets lets UpdateLogic grow the crystal back up from wherever death
            // left it.
            this.nextLocalScale.y = 1f;
            this.nextPilonePosition.y = 0;

            lavaSpot.color = Color.white;
        }

        private void StatsSystem_OnDied(StatsSystem obj)
        {
            // Sets the sunken height on both the target and the actual position so the next spawn
            // starts from there. z becomes 0.
            piloneSpriteTran.localPosition = this.nextPilonePosition = new Vector3(this.piloneSpriteTran.localPosition.x, nextPilonePosition.y = -distanceY * (1 - this.nextLocalScale.y)) ;
            gameObject.SetActive(false);
        }

        public void Deactivate()
        {
            // Disabling happens in StatsSystem_OnDied only if this 1.1 damage kills. Deactivate
            // itself never touches the GameObject.
            statsSystem.TakeDamagePercent(1.1f);
        }

        public GameObject GetInstance()
        {
            return gameObject;
        }

        public string GetDistinctive()
        {
            return gameObject.name;
        }

        public void CheckInDieEvent(Action<StatsSystem> methodInEvent)
        {
            statsSystem.OnDied += methodInEvent;
        }

        public void SetSpecificParams(object component)
        {

        }

        #endregion
    }
}
