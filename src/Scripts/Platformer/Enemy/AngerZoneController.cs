/*
 * Trigger box that raises OnEnter or OnExit when a "Player"-tagged collider crosses it. It grows
 * by multiplSize while the player is inside, so the player must move farther to leave than to
 * enter. Start records the base size, optionally widened at random; exit and RefreshCollider
 * restore it.
 */
namespace Platformer.Enemy
{
    using DG.Tweening;
    using System;
    using UnityEngine;

    [RequireComponent(typeof(BoxCollider2D))]
    public partial class AngerZoneController : MonoBehaviour
    {
        [SerializeField] private float multiplSize = 1.3f;
        [SerializeField] private bool autoShowLabel = true;
        [SerializeField] private SpriteRenderer attentionLabelSpriteRenderer;
        [SerializeField] private bool isRandomOffsetSize;
        private Vector2 defaultSize;
        private BoxCollider2D boxCollider2D;

        public event TweenCallback OnEnter;
        public event TweenCallback OnExit;

        private void Awake()
        {
            this.boxCollider2D = base.GetComponent<BoxCollider2D>();
        }

        private void Start()
        {
            this.defaultSize = this.boxCollider2D.size;
            if (this.isRandomOffsetSize)
            {
                float randomOffset = UnityEngine.Random.Range(-1f, 1f);
                // The width grows by twice the offset while the centre shifts by minus the offset,
                // keeping the right edge fixed. An offset of 0.5 widens the box by 1, all of it on
                // the left.
                this.defaultSize.x += randomOffset * 2f;
                this.boxCollider2D.size = this.defaultSize;
                Vector2 offset = this.boxCollider2D.offset;
                offset.x -= randomOffset;
                this.boxCollider2D.offset = offset;
            }
        }

        private void OnDestroy()
        {
            // Clears subscribers so the destroyed zone keeps no references to listener objects.
            this.OnEnter = null;
            this.OnExit = null;
        }

        public void RefreshCollider()
        {
            this.boxCollider2D.size = this.defaultSize;
            this.boxCollider2D.enabled = false;
            // The collider stays off for 1 s; the string must match DelayEnableCollider's name.
            base.Invoke("DelayEnableCollider", 1f);
        }

        public bool EnableCollider
        {
            get
            {
                return this.boxCollider2D.enabled;
            }
            set
            {
                this.boxCollider2D.enabled = value;
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.tag == "Player")
            {
                if (this.OnEnter != null)
                {
                    this.OnEnter();
                }
                // Scales the current size rather than defaultSize; a 2x2 box with 1.3 becomes
                // 2.6x2.6.
                this.boxCollider2D.size = new Vector2(this.boxCollider2D.size.x * this.multiplSize, this.boxCollider2D.size.y * this.multiplSize);
                if (this.autoShowLabel)
                {
                    this.ActivateAttention();
                }
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (other.tag == "Player")
            {
                if (this.OnExit != null)
                {
                    this.OnExit();
                }
                // Restoring defaultSize returns the box to its entry size, including any random
                // widening from Start.
                this.boxCollider2D.size = this.defaultSize;
                if (this.autoShowLabel)
                {
                    this.ResetAttention();
                }
            }
        }

        private void DelayEnableCollider()
        {
            this.boxCollider2D.enabled = true;
        }
    }
}
