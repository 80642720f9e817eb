/*
 * A pooled, physics-thrown bomb. Apply clears the per-throw state, arms the bomb 0.1 s later and
 * throws it with an impulse toward the raycast hit. Once armed, a collision checks a circle at the
 * contact point. If it finds colliders on attackLayer, it damages each distinct damageable entity
 * once, stuns and knocks back survivors, then explodes via Deactivate. Without a target, the first
 * collision instead schedules a silent hide after 0.8 s. IsNowAlive reports true from Apply until
 * DelayDestroy marks the bomb ready again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Platformer.Attack
{
    [RequireComponent(typeof(Rigidbody2D))]
    public class BombshellAttack : MonoBehaviour, IBombAttack, IElementInPool, INowAliveHandler
    {
        public LayerMask attackLayer;
        public float radiusInjury;
        public float damage = 10;
        public float stunningDuration = 3;

        /// <summary>
        /// True while the bomb is free in the pool. Apply clears it and DelayDestroy sets it.
        /// </summary>
        private bool isReady = true;
        public SpriteRenderer mainRenderer;
        public ParticleSystem explosionParticle;
        public AudioClip explosionSound;

        /// <summary>
        /// Time.time after which collisions may explode. Apply sets it to now + 0.1 s and
        /// Deactivate to now + 5 s.
        /// </summary>
        private float delayTimer;
        private bool firstColisionDone;
        private Rigidbody2D rigidbody2D;
        /// <summary>
        /// Unique IDs of entities already damaged, recreated in Apply. An entity with several
        /// colliders inside the circle is hit only once.
        /// </summary>
        private List<int> uniqueInstanceID;

        private void Awake()
        {
            rigidbody2D = GetComponent<Rigidbody2D>();
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (delayTimer < Time.time)
            {
                // The circle is centred on the first contact point, not on the bomb's position.
                var hit = Physics2D.OverlapCircleAll(collision.contacts[0].point, radiusInjury, attackLayer);
                if (hit.Length > 0)
                {
                    BombAttackComponent bombAttackComponent = new BombAttackComponent();
                    foreach (var item in hit)
                    {
                        var entity = item.GetComponent<ITakeDamageHandler>();
                        if (entity != null)
                        {
                            var itemInstanceID = entity.GetUniqueID();
                            if (!uniqueInstanceID.Contains(itemInstanceID))
                            {
                                uniqueInstanceID.Add(itemInstanceID);
                                // Every hit passes the same BombAttackComponent, whose Bombshell
                                // type and 2 s duration reach AttackEffectDOT.
                                entity.TakeDamage(damage, bombAttackComponent);
                                if (!entity.IsDied)
                                {
                                    IStunningHandller stunningComponent = item.GetComponent<IStunningHandller>();
                                    if (stunningComponent != null)
                                    {
                                        stunningComponent.ShowStunnedEffect();
                                        stunningComponent.SetStunned(stunningDuration);

                                        var rigidBodyHit = stunningComponent.rigidbody2D;
                                        if (rigidBodyHit)
                                        {
                                            // The knockback pushes away from the bomb
                                            // horizontally. Example: target mass 2 gives an
                                            // impulse of (±20, 20).
                                            float sign = transform.position.x < item.transform.position.x ? 1 : -1;
                                            var impulse = new Vector2(sign * 10, 10) * rigidBodyHit.mass;
                                            rigidBodyHit.AddForce(impulse, ForceMode2D.Impulse);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Cancels the 0.8 s hide scheduled by an earlier bounce, so only the 0.5 s
                    // hide from Deactivate remains and the explosion gets to play.
                    CancelInvoke("DelayDestroy");
                    Deactivate();
                    return;
                }
            }

            // Reached when the bomb is not yet armed or nothing was found. Only the first such
            // collision schedules the hide.
            if (!firstColisionDone)
            {
                Invoke("DelayDestroy", 0.8f);
                firstColisionDone = true;
            }
        }

        /// <summary>
        /// Returns the bomb to the pool by marking it ready and disabling the object.
        /// </summary>
        private void DelayDestroy()
        {
            isReady = true;
            gameObject.SetActive(false);
        }

        public void Apply(ITargetForBomb target, RaycastHit2D targetHit)
        {
            firstColisionDone = false;
            uniqueInstanceID = new List<int>();
            isReady = false;
            delayTimer = Time.time + 0.1f;

            var playerPosition = (Vector2)PlayerController.CurrentPlayer.transform.position;
            // Direction from the player, not from the bomb, to the aimed point.
            var direction = (targetHit.point - playerPosition).normalized;
            direction.x *= 20;
            // x is scaled by 20 and y by fraction × 20, so aims further along the ray get more
            // lift. Example: direction (0.8, 0.6) with fraction 0.5 gives an impulse of (16, 6),
            // not scaled by mass.
            direction.y *= targetHit.fraction * 20;
            rigidbody2D.AddForce(direction, ForceMode2D.Impulse);
        }

        public void Activate(Vector3 spawnPosition, bool isAgression = false)
        {
            gameObject.SetActive(true);
            transform.position = spawnPosition;
            // Rotation is unfrozen for the flight. Deactivate freezes it again.
            rigidbody2D.freezeRotation = false;
            mainRenderer.enabled = true;
        }

        public void Deactivate()
        {
            rigidbody2D.velocity = Vector2.zero;
            rigidbody2D.freezeRotation = true;
            // Pushes the arming time 5 s ahead so that collisions during the 0.5 s linger cannot
            // explode again.
            delayTimer = Time.time + 5;

            AudioPlatformer.Instance.PlaySoundShortAtPoint(explosionSound, AudioPlatformer.AudioGroups.Effect, transform.position);
            mainRenderer.enabled = false;
            explosionParticle.Play();
            Camera.main.GetComponent<CameraPlatformer>().ShakeExplosion(transform.position, 3);

            // Hiding waits 0.5 s so the sound and particles play on a stopped, invisible bomb.
            Invoke("DelayDestroy", 0.5f);
        }

        public GameObject GetInstance()
        {
            return this.gameObject;
        }

        /// <summary>
        /// Constant string, the same for every bombshell instance.
        /// </summary>
        public string GetDistinctive()
        {
            return "Bombshell object";
        }

        public void SetSpecificParams(object component)
        {

        }

        public bool IsNowAlive()
        {
            return !isReady;
        }

        /// <summary>
        /// Effect attached to bomb and rocket damage. Its 2 s duration with zero DOT value makes
        /// AttackEffectDOT run for 2 s without dealing any damage. It asks for the die animation
        /// and reports false from ApplyAttackCounts.
        /// </summary>
        public struct BombAttackComponent : IUniqueAttack
        {
            public float DOTValue { get { return 0; } }
            public float DOTDelay { get { return 0; } }

            public AttackType AttackType
            {
                get
                {
                    return AttackType.Bombshell;
                }
            }

            public float DurationEffect
            {
                get
                {
                    return 2;
                }
            }

            public Color ColorAmmunition
            {
                get
                {
                    return Color.white;
                }
            }

            public float AnimationSpeed
            {
                get
                {
                    return 1;
                }
            }

            public bool ApplyAttackCounts(int atackCount, Enemy.EnemyCore targetEntity)
            {
                return false;
            }

            public Color GetColorEntity()
            {
                return Color.clear;
            }

            public GameObject GetDieEffect(Transform spawnPosition)
            {
                return null;
            }

            public GameObject GetEffectOnAttack(Transform spawnPosition)
            {
                return null;
            }

            public bool IsEnabledPerAttack()
            {
                return false;
            }

            public bool IsPlayDieAnimation()
            {
                return true;
            }
        }
    }
}
