/*
 * Applies weapon effects to an enemy. Each damage event from the enemy's stats system selects the
 * effect, spawns its visual at effectPosition, tints the renderer and refreshes a timer. The
 * EffectAction coroutine counts that timer down, deals periodic damage and resets the state when
 * it runs out. On death the coroutine is stopped, the effect's death visual is spawned and the
 * state is reset. After death that visual is removed if the enemy object is kept.
 */
using Platformer.Enemy;
using System.Collections;
using UnityEngine;

namespace Platformer.Attack
{
    public class AttackEffectEntity : MonoBehaviour
    {
        public Transform effectPosition;

        /// <summary>
        /// Effect of the latest hit whose type differed from the previous one; null before any
        /// typed hit.
        /// </summary>
        private IUniqueAttack attackTypeComponent;

        private int attackCount;

        /// <summary>
        /// Seconds until the effect expires; every typed hit sets it back to the full
        /// DurationEffect instead of adding to it.
        /// </summary>
        private float durationEffectRemained;
        private bool effectIsActive;
        private AttackType lastAttackType = AttackType.None;

        private GameObject currentEffect;
        private GameObject currentDieEffect;

        private EnemyCore selfEntity;

        private void Awake()
        {
            selfEntity = GetComponent<EnemyCore>();
        }
        private void Start()
        {
            selfEntity.statsSystem.OnDied += StatsSystem_OnDied;
            selfEntity.statsSystem.OnTakeDamage += SetEffectOnEntity;
            selfEntity.statsSystem.OnPostDied += StatsSystem_OnPostDied;

        }
        /// <summary>
        /// Каждый раз вызывать при атаке, для установки эффекта на NPC.
        /// </summary>
        /// <param name="damageEventHandler">Данные о полученном уроне с эффектом атаки.</param>
        public void SetEffectOnEntity(StatsSystem.DamageEventHandler damageEventHandler)
        {
            if (damageEventHandler.effect == null || damageEventHandler.effect.AttackType == AttackType.None)
                return;

            //Обновление длительности затухания.
            durationEffectRemained = damageEventHandler.effect.DurationEffect;

            if (lastAttackType != damageEventHandler.effect.AttackType)
            {
                attackCount = 0;
                attackTypeComponent = damageEventHandler.effect;
                lastAttackType = attackTypeComponent.AttackType;

                // When isLatestDamageTaken is set, the new type is already recorded but no
                // coroutine, visual or tint starts, so later hits of the same type skip this block
                // as well.
                if (damageEventHandler.isLatestDamageTaken)
                    return;
                if (!effectIsActive)
                {
                    effectIsActive = true;
                    // Started by name because StopCoroutine("EffectAction") in the death handler
                    // only stops coroutines that were started with the string overload.
                    StartCoroutine("EffectAction");
                }

                //Замена эффекта
                if (lastAttackType != AttackType.None && currentEffect != null)
                    Destroy(currentEffect);

                currentEffect = attackTypeComponent.GetEffectOnAttack(effectPosition);

                //Замена цвета
                Color entityColor = attackTypeComponent.GetColorEntity();
                // Color.clear means no tint, as the machine gun and shotgun effects return.
                if (entityColor != Color.clear)
                    selfEntity.rendererHandler.SetColor(entityColor);
            }

            /// Вызов каждый раз метода атаки, если необходимо добавление данных.
            if (attackTypeComponent.IsEnabledPerAttack())
            {
                //Добавление данных о попадании атаки
                attackCount++;
                // True means the effect's threshold action fired and counting restarts; for the
                // shotgun that happens when the target's health is below 60.
                if (attackTypeComponent.ApplyAttackCounts(attackCount, selfEntity))
                {
                    attackCount = 0;
                }
            }
        }
        /// <summary>
        /// При смерти NPC. Создаёт эффект смерти и снимает действующий эффект атаки.
        /// </summary>
        /// <param name="selfStats">Система характеристик погибшего NPC.</param>
        private void StatsSystem_OnDied(StatsSystem selfStats)
        {
            if (attackTypeComponent != null)
            {
                currentDieEffect = attackTypeComponent.GetDieEffect(effectPosition);
            }

            // SetDieEntity gets attackTypeComponent even when it is null; a NullReferenceException
            // from that call is ignored so the reset below still runs.
            try
            {
                selfEntity.rendererHandler.SetDieEntity(attackTypeComponent, selfEntity);
            }
            catch (System.NullReferenceException)
            {

            }

            // A positive timer means EffectAction is still running, so it is stopped and its
            // expiry reset is repeated here, but without restoring the default color.
            if (durationEffectRemained > 0)
            {
                StopCoroutine("EffectAction");
                effectIsActive = false;
                lastAttackType = AttackType.None;

                if (currentEffect)
                {
                    Destroy(currentEffect);
                    currentEffect = null;
                }
                attackCount = 0;
            }
        }

        private void StatsSystem_OnPostDied(StatsSystem statsSystem)
        {
            if (!statsSystem.destroyOnDie && currentDieEffect != null)
            {
                if (currentDieEffect != null)
                {
                    Destroy(currentDieEffect);
                }
            }
        }

        /// <summary>
        /// Запуск действия эффекта на NPC.
        /// </summary>
        /// <returns></returns>
        private IEnumerator EffectAction()
        {
            // The first tick comes one DOTDelay after start. Blaster example (delay 0.5, value 8,
            // duration 2) with no further hits: ticks on the first frames after about 0.5, 1.0 and
            // 1.5 seconds deal 24 damage, and a fourth may land near the end depending on frame
            // timing.
            float timeNextDot = Time.time + attackTypeComponent.DOTDelay;

            while (durationEffectRemained > 0)
            {
                // Hits during the loop reset this value and so extend it; attackTypeComponent is
                // read every frame, so switching type changes the damage values without restarting
                // the tick schedule.
                durationEffectRemained -= Time.deltaTime;

                if (attackTypeComponent.DOTValue > 0 && timeNextDot < Time.time)
                {
                    timeNextDot = Time.time + attackTypeComponent.DOTDelay;
                    selfEntity.statsSystem.TakeDamage(attackTypeComponent.DOTValue, null);
                }
                yield return null;
            }

            effectIsActive = false;
            lastAttackType = AttackType.None;

            if (currentEffect)
            {
                Destroy(currentEffect);
                currentEffect = null;
            }
            attackCount = 0;

            //Возврат цвета.
            selfEntity.rendererHandler.SetColorDefault();
        }
    }
}
