/*
 * Treats a head as a platform whose two eyes turn toward the current player while either eye is
 * being rendered. It takes five hits, and only while the right eye is visible. Then it stops being
 * kinematic, falls under physics, and is destroyed 20 s later. Its damage methods always report 0
 * damage dealt.
 */
using Platformer.Stats;
using UnityEngine;

namespace Platformer.LevelLogic
{
    public class SpruteHeadPlatform : MonoBehaviour, IIsDied, ITakeDamageHandler
    {
        [SerializeField] private SpriteRenderer spruteEyeRight = null;
        [SerializeField] private SpriteRenderer spruteEyeLeft  = null;

        public bool IsDied => amountHits <= 0;

        public bool IsCanTakeMeleeDamage => false;


        private Rigidbody2D rigidbody2D;
        /// <summary>
        /// Hit counter; IsDied becomes true once it reaches 0.
        /// </summary>
        private int amountHits = 5;

        private void Awake()
        {
            rigidbody2D = GetComponent<Rigidbody2D>();
        }

        private void Update()
        {
            if (spruteEyeRight.isVisible || spruteEyeLeft.isVisible)
            {
                LookAtPlayer();
            }
        }

        private void LookAtPlayer()
        {
            // Vector2.Angle is unsigned (0–180), so the result is shifted by 90 and clamped to ±22
            // degrees. A player straight above the eye gives 90, so 0 rotation. A player straight
            // to its left gives 180, so 90, clamped to 22.
            float angle = Vector2.Angle(spruteEyeRight.transform.position - PlayerController.CurrentPlayer.transform.position, Vector2.left);
            Vector3 rot = Vector3.forward * Mathf.Clamp(angle - 90f, -22f, 22f);
            spruteEyeRight.transform.localEulerAngles = rot;
            spruteEyeLeft.transform.localEulerAngles = rot;
        }

        public float TakeDamage(float damageAmount, Attack.IUniqueAttack attackEffectComponent = null)
        {
            // Hits are ignored after death and while the right eye is off-screen; neither case
            // consumes a hit.
            if (IsDied || !spruteEyeRight.isVisible)
            {
                return 0f;
            }
            amountHits--;
            if (IsDied)
            {
                // Turning off kinematic hands the head to the physics simulation so it drops.
                rigidbody2D.isKinematic = false;
                Destroy(transform.gameObject, 20f);
            }
            return 0f;
        }

        public float TakeDamagePercent(float damagePercentMaxHP)
        {
            // Percent damage counts as one ordinary hit; the percentage itself is ignored.
            return TakeDamage(0f);
        }

        public int GetUniqueID()
        {
            return gameObject.GetInstanceID();
        }
    }
}
