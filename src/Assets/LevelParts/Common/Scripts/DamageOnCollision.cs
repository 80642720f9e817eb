/*
 * Deals damage to objects whose tag is in targetTags when they touch this object through a
 * collision or a trigger. Entering targets are tracked by their game object's hash code, so each
 * target is handled once until it leaves. Subclasses override TargetEnter and TargetExit to change
 * what happens, while DealDamage applies damage under a single 0.8-second cooldown. Optional flags
 * kill Enemy-tagged objects hit by a solid collision and destroy this object on contact with a
 * target.
 */
using Platformer.Stats;
using System.Collections.Generic;
using UnityEngine;

namespace Platformer.LevelLogic
{
    public class DamageOnCollision : MonoBehaviour
    {
        public string[] targetTags = new string[] { "Player" };

        public float damage;

        public bool destroyEnemyOnCollision;
        public bool destroySelfOnCollision;

        /// <summary>
        /// Holds the hash codes of targets currently in contact. OnColiderEnter and OnColiderExit
        /// keep it in step with calls to TargetEnter and TargetExit.
        /// </summary>
        protected List<int> targetCodes = new List<int>();


        protected float timeNextDealDamage;

        protected void OnCollisionEnter2D(Collision2D collision)
        {
            // Only parented Enemy objects are affected here. A damage handler that takes melee
            // damage and can die is killed outright, and an object with no handler is destroyed; a
            // handler that fails those checks is left alone. The tag handling below runs in every
            // case.
            if (destroyEnemyOnCollision && collision.collider.CompareTag("Enemy") && collision.transform.parent != null)
            {
                var takeDamageComponent = collision.gameObject.GetComponent<ITakeDamageHandler>();

                if (takeDamageComponent != null)
                {
                    //Deal Damage
                    if (takeDamageComponent.IsCanTakeMeleeDamage && takeDamageComponent is IDiedHandler)
                    {
                        ((IDiedHandler)takeDamageComponent).KillSelf();
                    }
                }
                else
                {
                    //Или полное уничтожение с объекта взаимодействия
                    Destroy(collision.gameObject);
                }
            }

            OnColiderEnter(collision.collider);
        }
        protected void OnCollisionExit2D(Collision2D collision)
        {
            OnColiderExit(collision.collider);
        }

        protected void OnTriggerEnter2D(Collider2D collision)
        {
            OnColiderEnter(collision);

        }

        protected void OnTriggerExit2D(Collider2D collision)
        {
            OnColiderExit(collision);
        }

        public virtual void Deactivate()
        {
            Destroy(this);
        }

        protected void OnColiderEnter(Collider2D collision)
        {
            foreach (var item in targetTags)
            {
                // The first matching tag wins and the loop stops, so listing a tag twice has no
                // effect.
                if (collision.CompareTag(item))
                {
                    int hashCode = collision.gameObject.GetHashCode();
                    if (!targetCodes.Contains(hashCode))
                    {
                        targetCodes.Add(hashCode);
                        TargetEnter(collision);
                    }

                    // Self-destruction happens on every matching contact, including one that is
                    // already tracked.
                    if (destroySelfOnCollision)
                    {
                        DestroySelf();
                    }

                    break;
                }
            }
        }

        protected void OnColiderExit(Collider2D collision)
        {
            foreach (var item in targetTags)
            {
                if (collision.CompareTag(item))
                {
                    int hashCode = collision.gameObject.GetHashCode();
                    if (targetCodes.Contains(hashCode))
                    {
                        targetCodes.Remove(hashCode);
                        TargetExit(collision);
                    }
                    break;
                }
            }
        }

        protected virtual void TargetEnter(Collider2D collision)
        {
            DealDamage(collision);
        }

        protected virtual void TargetExit(Collider2D collision)
        {

        }

        protected void DealDamage(Collider2D collision)
        {
            // One timer serves the whole component: after a hit at time 5.0, no target can be
            // damaged again until after 5.8.
            if (timeNextDealDamage < Time.time)
            {
                timeNextDealDamage = Time.time + 0.8f;

                ITakeDamageHandler takeDamageComponent = collision.GetComponent<ITakeDamageHandler>();

                if (takeDamageComponent != null)
                {
                    //Deal Damage
                    takeDamageComponent.TakeDamage(damage);
                }
            }
        }


        protected void DestroySelf()
        {
            // Prefers a StatsSystem death so that its death handling runs; objects without one are
            // simply destroyed.
            StatsSystem thrown = GetComponent<StatsSystem>();
            if (thrown)
            {
                thrown.KillSelf();
            }
            else
            {
                Destroy(transform.gameObject);
            }
        }
    }
}
