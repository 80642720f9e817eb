/*
 * Applies damage-over-time effects to the entity this component sits on. Awake subscribes to the
 * StatsSystem take-damage and death events. A damage event whose effect has a non-None type and a
 * nonzero duration resets the remaining time. When the attack type changes, the effect is stored
 * and the EffectAction coroutine starts unless one is already running. The coroutine counts the
 * time down each frame, deals DOTValue every DOTDelay seconds, and then clears its state. Death
 * stops it early.
 */
using Platformer.Enemy;
using Platformer.Attack;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Platformer
{
    [RequireComponent(typeof(StatsSystem))]
    public class AttackEffectDOT : MonoBehaviour
    {
        private IUniqueAttack attackTypeComponent;
        private StatsSystem selfEntity;
        private float durationEffectRemained;
        private bool effectIsActive;
        private AttackType lastAttackType = AttackType.None;

        void Awake()
        {
            selfEntity = GetComponent<StatsSystem>();
            selfEntity.OnTakeDamage += SetEffectOnEntity;
            selfEntity.OnDied += StatsSystem_OnDied;
        }

        public void SetEffectOnEntity(StatsSystem.DamageEventHandler damageEventHandler)
        {
            if (damageEventHandler.effect == null || damageEventHandler.effect.AttackType == AttackType.None)
                return;

            // The duration is reset on every qualifying hit, even one of the same type, so
            // repeated hits keep a running effect going. A zero duration returns below but still
            // stays stored, so a running coroutine ends on its next check.
            durationEffectRemained = damageEventHandler.effect.DurationEffect;
            if (durationEffectRemained == 0)
                return;

            // Only a change of type starts anything new. A same-type hit while the effect runs
            // only refreshes the duration.
            if (lastAttackType != damageEventHandler.effect.AttackType)
            {
                attackTypeComponent = damageEventHandler.effect;
                lastAttackType = attackTypeComponent.AttackType;

                // The effect and its type are stored but no coroutine starts. A later hit of the
                // same type then fails the type check above and starts none either.
                if (damageEventHandler.isLatestDamageTaken)
                    return;

                if (!effectIsActive)
                {
                    effectIsActive = true;
                    // The coroutine is started by name so that StopCoroutine("EffectAction") in
                    // the death handler can stop it.
                    StartCoroutine("EffectAction");
                }
            }
        }

        private void StatsSystem_OnDied(StatsSystem selfStats)
        {
            if (durationEffectRemained > 0)
            {
                StopCoroutine("EffectAction");
                effectIsActive = false;
                lastAttackType = AttackType.None;
            }
        }

        private IEnumerator EffectAction()
        {
            float timeNextDot = Time.time + attackTypeComponent.DOTDelay;
            while (durationEffectRemained > 0)
            {
                durationEffectRemained -= Time.deltaTime;
                // DOTValue and DOTDelay are read live from attackTypeComponent, so a different
                // effect stored mid-run changes the tick. Example: delay 0.5, value 5, duration 2
                // gives roughly three ticks of 5, at about 0.5, 1.0 and 1.5 seconds.
                if (attackTypeComponent.DOTValue > 0 && timeNextDot < Time.time)
                {
                    timeNextDot = Time.time + attackTypeComponent.DOTDelay;
                    selfEntity.TakeDamage(attackTypeComponent.DOTValue);
                }
                yield return null;
            }
            // Resetting lastAttackType lets the next hit of any type start a new run.
            effectIsActive = false;
            lastAttackType = AttackType.None;
        }
    }
}
