/*
 * A breakable box that counts hits instead of health. Each hit that lands while its sprite is
 * visible uses up one of countAttacks, and the hit that brings the count to zero triggers
 * Explosion. Explosion drops loot through the shared loot controller and turns off the box's
 * rendering, physics and collision. It then spawns a death effect, throws one child at the camera
 * and scatters the other children as physics debris.
 */
using DG.Tweening;
using System;
using UnityEngine;

namespace Platformer.LevelLogic
{
    [RequireComponent(typeof(Rigidbody2D), typeof(SpriteRenderer))]
    public class BoxController : MonoBehaviour, Platformer.Stats.IIsDied, ITakeDamageHandler
    {
        /// <summary>
        /// Forwarded unchanged to DropRandom as its chance argument.
        /// </summary>
        [SerializeField] private float chanceDrop = 1;
        [SerializeField] private int countAttacks = 3;
        [SerializeField] private bool isSpawnParts = true;

        /// <summary>
        /// When set, DropRandom is called with this transform as an extra argument; otherwise the
        /// overload without it is used.
        /// </summary>
        [SerializeField] private Transform dropParet;

        [SerializeField] GameObject effectOnDie;
        SpriteRenderer spriteRenderer;

        public bool IsDied
        {
            get
            {
                return countAttacks == 0;
            }
        }

        public bool IsCanTakeMeleeDamage => true;

        void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        public void Explosion()
        {
            if (dropParet)
            {
                PlatformerUI.Instance.lootController.DropRandom(transform.position, dropParet, chanceDrop);
            }
            else
            {
                PlatformerUI.Instance.lootController.DropRandom(transform.position, chanceDrop);
            }

            //независимо от всего вырубаем сразу
            spriteRenderer.enabled = false;
            GetComponent<Rigidbody2D>().isKinematic = true;
            GetComponent<Collider2D>().enabled = false;

            var effect = Instantiate(effectOnDie);
            effect.transform.position = transform.position;
            Destroy(effect, 3f);

            // The impulse origin sits 2 units below the box, so debris is pushed mostly upward and
            // outward.
            Vector3 centerExpl = transform.position + Vector3.down * 2;

            float explodeRadius = 5f;

            

            // Requires at least one child transform, because the index comes from Random.Range(0,
            // childCount).
            Camera.main.GetComponent<CameraPlatformer>().ThrowObjectInFace(transform.GetChild(UnityEngine.Random.Range(0, transform.childCount)).gameObject);

            if (isSpawnParts)
            {
                foreach (Transform item in transform)
                {
                    // Roughly one child in five is skipped and stays inactive.
                    if (UnityEngine.Random.value > 0.8f)
                    {
                        continue;
                    }

                    item.gameObject.SetActive(true);

                    var itemRB = item.GetComponent<Rigidbody2D>();

                    var explosionDir = item.position - centerExpl;
                    // Falloff example: a child 2 units from the center gets 1 - 2/5 = 0.6 of the
                    // force. Beyond 5 units the factor turns negative, so the impulse points back
                    // toward the center.
                    var explosionDistance = 1 - (explosionDir.magnitude / explodeRadius);

                    var explosionForceWithMass = explosionDir.normalized * UnityEngine.Random.Range(18f, 35f) * itemRB.mass * explosionDistance;

                    itemRB.AddForceAtPosition(explosionForceWithMass, centerExpl, ForceMode2D.Impulse);
                }
            }
        }

        /// <summary>
        /// Ignores damageAmount: every hit counts as exactly one attack, and the return value is
        /// always 0.
        /// </summary>
        public float TakeDamage(float damageAmount, Attack.IUniqueAttack attackEffectComponent = null)
        {
            TakeDamagePercent(1);

            return 0;
        }

        public float TakeDamagePercent(float damagePercentMaxHP)
        {
            // Hits on an off-screen box are ignored, so it can only be broken while in view. The
            // explosion fires only on the exact step to zero.
            if (spriteRenderer.isVisible)
            {
                countAttacks--;

                if (countAttacks == 0)
                {
                    Explosion();
                }
            }

            return 0;
        }

        public int GetUniqueID()
        {
            return gameObject.GetInstanceID();
        }
    }
}
