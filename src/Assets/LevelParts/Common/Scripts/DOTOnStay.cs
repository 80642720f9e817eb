using System.Collections;
using UnityEngine;

namespace Platformer.LevelLogic
{
    public class DOTOnStay : DamageOnCollision
    {
        public float delayHit = 0.5f;

        private bool isDealDamage;

        protected override void TargetEnter(Collider2D collision)
        {
            isDealDamage = true;
            StartCoroutine(DOT(collision));
        }
        protected override void TargetExit(Collider2D collision)
        {
            isDealDamage = false;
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
                yield return new WaitForSeconds(delayHit);
            }
        }
    }
}
