using Platformer.Attack;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Platformer.Enemy
{
    /// <summary>
    /// Portal that activates a fixed group of enemies when the player enters its trigger, then
    /// drives their updates while any of them is alive. With isReappearance it can fire again 12 s
    /// after the whole group dies; otherwise it reports itself not alive.
    /// </summary>
    public class EnemyPortalSpawn : MonoBehaviour, INowAliveHandler, IRequiredUpdateHandler, IUpdateHandler, IUpdateLogicHandler, IUpdatePhisicHandler, IRendererUpdateHandler
    {
        [SerializeField]
        private List<EnemyCore> enemies;
        [SerializeField]
        private GameObject spawnParticlePrefab;
        [SerializeField]
        private bool isReappearance;
        [SerializeField]
        private bool setHoldLimitsAroundPoint;

        public event Action OnSpawn;

        private List<Vector2> enemyPositions;
        private int aliveCount;

        private bool isNowAlive = true;
        private bool isFirstSpawn = true;

        /// <summary>
        /// Возвращает роль существования объекта. 
        /// <see langword="false"/> - объект не существует и не находится в сцене, будто его там и не было
        /// </summary>
        public bool IsNowAlive()
        {
            // Becomes false only when the last enemy of a one-shot portal dies.
            return isNowAlive;
        }

        public bool IsRequiredUpdate()
        {
            // Updates are needed only while at least one spawned enemy is still alive.
            return aliveCount > 0;
        }

        public void UpdateLogic()
        {
            //Рассматривается весь список, а не только задействованное количество
            //Так как первая проверка считает сколько единиц из списка доступны к использованию
            for (int i = 0; i < enemies.Count; i++)
            {
                //Если враг жив
                if (enemies[i].IsNowAlive())
                {
                    //Обновить позу врага
                    enemies[i].RendererUpdate();

                    //Если враг требует выполенения логики
                    if (enemies[i].IsRequiredUpdate())
                    {
                        //Обновляем логику
                        enemies[i].UpdateLogic();
                    }
                }
                //Если считаем что портал одноразовый (после этого считается мертвым) и враг мёртв
                else if (!isReappearance)
                {
                    //Убираем из списка
                    enemies.RemoveAt(i);
                    // Step back so the element that shifted into slot i is not skipped.
                    i--;
                }
            }
        }

        public void UpdatePhisic()
        {
            //Рассматривается весь список, а не только задействованное количество
            //Так как первая проверка считает сколько единиц из списка доступны к использованию
            for (int i = 0; i < enemies.Count; i++)
            {
                //Если враг жив и он требует выполения механики
                if (enemies[i].IsNowAlive() && enemies[i].IsRequiredUpdate())
                {
                    enemies[i].UpdatePhisic();
                }
            }
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            //Проверка на не requiered потому что если кого-то заспавнили, а персонаж вернулся к нам
            //То будет вызвано событие и враги спавнятся еще раз
            if (!IsRequiredUpdate() && collision.CompareTag("Player"))
            {
                // A reusable portal only disables its collider so EnableCollider can turn it back
                // on; a one-shot portal removes it for good.
                if (isReappearance)
                {
                    GetComponent<Collider2D>().enabled = false;
                }
                else
                {
                    Destroy(GetComponent<Collider2D>());
                }

                OnSpawn?.Invoke();
                StartCoroutine(ActivateEnemy());
            }
        }

        /// <summary>
        /// Positions are captured only on the first spawn, relative to the portal, so later spawns
        /// put enemies back at the same points even if they wandered off. Particles show one second
        /// before the enemies appear.
        /// </summary>
        private IEnumerator ActivateEnemy()
        {
            //Сохраняем начальные позиции
            if (isFirstSpawn)
            {
                enemyPositions = new List<Vector2>(enemies.Count);
                foreach (EnemyCore enemy in enemies)
                {
                    //Относительно локальной точки спавна
                    enemyPositions.Add(transform.InverseTransformPoint(enemy.transform.position));
                }
            }

            //Применяем частицы спавна
            for (int i = 0; i < enemyPositions.Count; i++)
            {
                // Every enemy needs an AttackEffectEntity. The particle is parented to its effect
                // point so it follows it, and is destroyed after 3 s.
                AttackEffectEntity attackEffect = enemies[i].GetComponent<AttackEffectEntity>();
                GameObject particleInstance = Instantiate(spawnParticlePrefab, attackEffect.effectPosition.position,
                    Quaternion.identity, attackEffect.effectPosition);
                Destroy(particleInstance, 3f);
            }

            yield return new WaitForSeconds(1f);

            //Враги что ходят по одной дороге имеют одни и те же границы
            //Если второй раз нужно заспавнить из одной точки, то нужно переопределить границы для врага
            ConstraintCoord holdLimits = new ConstraintCoord(transform.position.x - 3, transform.position.x + 3);

            //Спавним врагов
            for (int i = 0; i < enemies.Count; ++i)
            {
                //Тут учитывается, что позиции врагов нужно переводить в мировые
                enemies[i].Activate(transform.TransformPoint(enemyPositions[i]), true);

                //Задаем границы
                if (setHoldLimitsAroundPoint)
                {
                    ((EnemyGroundCore)enemies[i]).holdLimits = holdLimits;
                }

                enemies[i].rendererHandler.EmergenceEntity();
                // Counted once per activated enemy; OnDieOnce subscribes to each death and
                // decrements it.
                aliveCount++;

                if (isFirstSpawn)
                {
                    // Subscribed only on the first spawn. Subscribing again on each respawn would
                    // decrement aliveCount several times per death.
                    enemies[i].statsSystem.OnPostDied += OnDieOnce;
                }
            }

            isFirstSpawn = false;
        }

        private void EnableCollider()
        {
            // Retries every 2 s while the player has no control, so the portal cannot fire again
            // during that time.
            if (PlayerController.CurrentPlayer.PlayerHasNoControl())
            {
                Invoke(nameof(EnableCollider), 2f);
            }
            else
            {
                GetComponent<Collider2D>().enabled = true;
            }
        }

        private void OnDieOnce(StatsSystem entityStats)
        {
            aliveCount--;

            // Runs only when the last enemy of the group has died.
            if (!IsRequiredUpdate())
            {
                if (isReappearance)
                {
                    // 12-second pause before a reusable portal can be triggered again.
                    Invoke(nameof(EnableCollider), 12f);
                }
                else
                {
                    isNowAlive = false;
                }
            }
        }

        public void RendererUpdate()
        {
        }
    }
}
