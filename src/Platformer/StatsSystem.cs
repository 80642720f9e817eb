/*
 * Holds health for any object and runs its damage and death sequence. TakeDamage or
 * TakeDamagePercent builds a DamageEventHandler, and CalculateTakeDamage subtracts it, raises
 * OnTakeDamage, calls KillSelf at zero and refreshes HealthIndicator. KillSelf marks the object
 * dead, may disable its solid colliders and raises OnDied. After effectDelay it calls KillThis,
 * which raises OnPostDied and destroys the object when destroyOnDie is set. The restore methods
 * clear IsDied, which is how a dead object comes back.
 */
using System;
using UnityEngine;
using Platformer.Attack;

namespace Platformer
{
    ///<summary>
    /// StatsSystem: Max Health, Health, Melee damage taken, agressive to player
    /// [DisallowMultipleComponent]
    ///</summary>
    [DisallowMultipleComponent]
    public class StatsSystem : MonoBehaviour, Stats.IDiedHandler, Stats.IIsDied, ITakeDamageHandler
    {
        [Header("Health")]
        [SerializeField] protected float maxHealth = 100;
        /// <summary>
        /// Set to maxHealth in Awake and kept between 0 and maxHealth by every method here that
        /// changes it.
        /// </summary>
        protected float health;
        [SerializeField] protected bool isCanTakeMeleeDamage = true;

        // Когда хп падает до 0 - отключаем все коллайдеры (не тригеры)?
        [Header("Die")]
        [SerializeField] protected bool deactivateColliders = false;
        [SerializeField] protected float effectDelay = 0f;
        public bool destroyOnDie = true;
        public event Action<DamageEventHandler> OnTakeDamage;
        public Stats.IHealthIndicatorHandler HealthIndicator { get; set; }

        protected Collider2D[] allColliders;

        public event Action<StatsSystem> OnDied;
        public event Action<StatsSystem> OnPostDied;

        /// <summary>
        /// Optional filter consulted by TakeDamage only; null lets every hit through, and false
        /// makes the hit do nothing and return 0.
        /// </summary>
        public Func<IUniqueAttack, bool> IsPossibilityDamage = null;

        public bool IsDied { get; protected set; }

        #region LifeCicle

        protected void Awake()
        {
            RestoreHealth();
            // Colliders are gathered only for the die option; otherwise allColliders stays null
            // unless a subclass fills it.
            if (deactivateColliders == true)
            {
                allColliders = GetComponents<Collider2D>();
            }
        }

        #endregion

        public bool IsCanTakeMeleeDamage { get { return isCanTakeMeleeDamage; } }

        public int GetUniqueID() { return gameObject.GetInstanceID(); }
        public float CurrentHealth { get { return health; } }
        public float MaxHealth { get { return maxHealth; } }

        public float CurrentHealthPercent() { return health / maxHealth; }
        /// <summary>
        /// Exact float comparison; the restore methods use it to skip work at full health.
        /// </summary>
        public bool IsMaximumHealth() { return health == maxHealth; }

        public void SetMaxHealth(float maxHealth)
        {
            // Changing the maximum also refills health to it, so going from 100 to 150 leaves
            // health at 150.
            this.maxHealth = maxHealth;
            RestoreHealth();
        }

        public void SetCurrentHealth(float health)
        {
            // With max 100, a value of 120 is stored as 100, and -5 is stored as 0, which calls
            // KillSelf; the flag tells the indicator whether health went up.
            bool healthincreased = this.health < health ? true : false;
            this.health = Mathf.Clamp(health, 0, maxHealth);

            if (this.health == 0)
            {
                KillSelf();
            }

            UpdateHealthBar(healthincreased);
        }

        public void UpdateHealthBar(bool healthincreased)
        {
            if (HealthIndicator != null)
            {
                HealthIndicator.UpdateHealthBar(healthincreased, CurrentHealthPercent());
            }
        }

        /// <summary>
        /// Like the other two restore methods, this clears IsDied even when health is already full,
        /// so it also revives the object.
        /// </summary>
        public virtual void RestoreHealth()
        {
            IsDied = false;
            if (IsMaximumHealth())
            {
                return;
            }
            health = maxHealth;
            UpdateHealthBar(true);
        }

        public virtual void RestoreHealth(float healAmount)
        {
            IsDied = false;
            if (IsMaximumHealth())
            {
                return;
            }
            // The sign is dropped, so a negative amount heals too: 90 plus 25 with max 100 ends at
            // 100.
            health += Mathf.Abs(healAmount);
            if (health > maxHealth)
            {
                health = maxHealth;
            }
            UpdateHealthBar(true);
        }

        public virtual void RestoreHealthPercent(float healPercentMaxHP)
        {
            IsDied = false;
            if (IsMaximumHealth())
            {
                return;
            }
            health += maxHealth * Mathf.Abs(healPercentMaxHP);
            if (health > maxHealth)
            {
                health = maxHealth;
            }
            UpdateHealthBar(true);
        }

        /// <summary>
        /// A hit has an 11% chance to be critical, which doubles it, plus a random ±10% of the base
        /// amount: 20 becomes 18 to 22, or 38 to 42 when critical. The return value is the full
        /// rolled damage, not what health could absorb.
        /// </summary>
        public virtual float TakeDamage(float damageAmount, IUniqueAttack attackEffectComponent = null)
        {
            if (IsDied || (IsPossibilityDamage != null && !IsPossibilityDamage(attackEffectComponent)))
            {
                return 0;
            }
            damageAmount = Mathf.Abs(damageAmount);
            var damageEventHandler = new DamageEventHandler()
            {
                effect = attackEffectComponent,
                isCriticalDamage = UnityEngine.Random.value < 0.11f,
            };

            damageEventHandler.damageTaken = damageAmount + (damageEventHandler.isCriticalDamage ? damageAmount : 0) + damageAmount * UnityEngine.Random.Range(-0.1f, 0.1f);

            CalculateTakeDamage(damageEventHandler);
            return damageEventHandler.damageTaken;
        }

        /// <summary>
        /// Skips the filter and the critical roll; 0.25 with max 100 is exactly 25.
        /// </summary>
        public virtual float TakeDamagePercent(float damagePercentMaxHP)
        {
            if (IsDied)
            {
                return 0;
            }

            DamageEventHandler damageEventHandler = new DamageEventHandler()
            {
                effect = null,
                damageTaken = maxHealth * Mathf.Abs(damagePercentMaxHP),
                isCriticalDamage = false,
            };

            CalculateTakeDamage(damageEventHandler);
            return damageEventHandler.damageTaken;
        }

        protected void CalculateTakeDamage(DamageEventHandler damageEventHandler)
        {
            health = Mathf.Max(0, health - damageEventHandler.damageTaken);
            // Set before the event so listeners can tell the hit was fatal; KillSelf follows the
            // event, and the bar is updated last.
            damageEventHandler.isLatestDamageTaken = health == 0;

            if (OnTakeDamage != null)
            {
                OnTakeDamage(damageEventHandler);
            }

            if (damageEventHandler.isLatestDamageTaken)
            {
                KillSelf();
            }

            UpdateHealthBar(false);
        }

        // Отключает коллайдеры (не тригеры в дочерних объектов)
        public void DeactivateAllColliders()
        {
            // Only enabled solid colliders are turned off; triggers stay active.
            foreach (var item in allColliders)
            {
                if (!item.enabled)
                {
                    continue;
                }

                if (!item.isTrigger)
                {
                    item.enabled = false;
                }
            }
        }

        // Включает коллайдеры (не тригеры в дочерних объектов)
        public void ActivateAllColliders()
        {
            if (allColliders != null)
            {
                foreach (var item in allColliders)
                {
                    // Re-enables every disabled solid collider, including any that were already
                    // off before DeactivateAllColliders ran.
                    if (item.enabled)
                    {
                        continue;
                    }

                    if (!item.isTrigger)
                    {
                        item.enabled = true;
                    }
                }
            }
        }

        // Отключает коллизию с коллайдерами
        public void IgnoreCollider(Collider2D ignoredCollider, bool isIgnoreTrigger)
        {
            if (allColliders != null)
            {
                foreach (var item in allColliders)
                {
                    // Triggers keep colliding with ignoredCollider unless isIgnoreTrigger is set.
                    if (item.isTrigger && !isIgnoreTrigger)
                    {
                        continue;
                    }
                    Physics2D.IgnoreCollision(item, ignoredCollider);
                }
            }
        }

        public void Spawn(bool restore, Vector3 spawnPosition)
        {
            transform.position = spawnPosition;

            if (restore == true)
            {
                RestoreHealth();
            }
        }

        public virtual void KillSelf()
        {
            if (IsDied)
            {
                return;
            }

            // Set first, so a second call, including one from an OnDied or OnTakeDamage handler,
            // returns at once.
            IsDied = true;
            // Если наносится урон отпределенным количеством - мы будем уничтожены - но хп ставится на 0
            if (health > 0)
            {
                health = 0;
                UpdateHealthBar(false);
            }

            // Отключ колайдеры
            if (deactivateColliders == true)
            {
                DeactivateAllColliders();
            }
            try
            {
                // Each death adds one kill to the results table; an error when the table is
                // missing is ignored.
                TableOfResults.Instance.AddKills(1);
            }catch { }// если запускается при сцене - то нет сообщении

            if (OnDied != null)
            {
                OnDied(this);
            }
            // effectDelay gives death effects time before KillThis runs; at zero, KillThis runs
            // inside this call.
            if (effectDelay > 0)
            {
                Invoke("KillThis", effectDelay);
            }
            else
            {
                KillThis();
            }
        }

        protected virtual void KillThis()
        {
            if (OnPostDied != null)
            {
                OnPostDied(this);
            }

            if (destroyOnDie)
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Passed to OnTakeDamage listeners. damageTaken is the final amount after the critical and
        /// random rolls, and isLatestDamageTaken marks the hit that brought health to zero.
        /// </summary>
        public class DamageEventHandler
        {
            public float damageTaken;
            public IUniqueAttack effect;
            public bool isLatestDamageTaken;
            public bool isCriticalDamage;
        }
    }
}
