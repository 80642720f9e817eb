/*
 * Damage-over-time variant of DamageOnCollision: each tracked target gets its own coroutine, keyed
 * by its game object's hash code, that calls DealDamage every delayHit seconds until the target
 * leaves or the component is deactivated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Platformer.LevelLogic
{
    public class DOTOnStay : DamageOnCollision
    {
        public float delayHit = 0.5f;

        private bool isDealDamage;
        private Dictionary<int, Coroutine> dotTargets = new Dictionary<int, Coroutine>();

        protected override void TargetEnter(Collider2D collision)
        {
            isDealDamage = true;
            dotTargets[collision.gameObject.GetHashCode()] = StartCoroutine(DOT(collision));
        }
        protected override void TargetExit(Collider2D collision)
        {
            StopCoroutine(dotTargets[collision.gameObject.GetHashCode()]);
            dotTargets.Remove(collision.gameObject.GetHashCode());
        }

        public override void Deactivate()
        {
            isDealDamage = false;
            base.Deactivate();
        }


        IEnumerator DOT(Collider2D collision)
        {
            while (isDealDamage)
            {
                DealDamage(collision);
                // The base 0.8 s cooldown still applies and is shared by all targets. With
                // delayHit 0.5, hits land at 0 s and 1.0 s rather than every 0.5 s.
                yield return new WaitForSeconds(delayHit);
            }
        }
    }
}
