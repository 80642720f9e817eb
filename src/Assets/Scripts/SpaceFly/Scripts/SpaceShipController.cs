/*
 * Controls the player ship, including its movement, health, damage feedback, sounds and shield.
 * Input sets a target position, and FixedUpdate clamps that target to ±offsets and moves the
 * rigidbody toward it at a fixed speed. MakeDamage updates the health bar, screen frame and
 * vibration. At zero health it removes the ship and ends the level through whichever level
 * controller is active. A static Instance gives other scripts access and is cleared when the ship
 * is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SpaceFly.Enemies;
using SpaceFly.GameController;

namespace SpaceFly
{
    public class SpaceShipController : MonoBehaviour
    {
        /// <summary>
        /// Not read in this class.
        /// </summary>
        private const float DELTA_FOR_SPRITE_CHANGING = 0.05f;

        public static SpaceShipController Instance;

        [SerializeField] ButtonsPanelTouchEventTrigger thisButtonsPanelTouchEventTrigger;
        [SerializeField] BgPerspectiveController cameraControll;
        [SerializeField] ParticleSystem cureEffect;
        [SerializeField] GameObject shield;
        [SerializeField] PlayerHealthBar healthBar;
        [SerializeField] Text shipHealthIndicatorText;
        [SerializeField] ScreanSmoothUI screanSmoothUI;
        [SerializeField] EffectsPoolManager explosions;

        /// <summary>
        /// Half-extents of the movement area: the target is clamped to [-offsets.x, offsets.x] ×
        /// [-offsets.y, offsets.y].
        /// </summary>
        [SerializeField] Vector2 offsets;
        [SerializeField] float maxHealth;

        [SerializeField, Header("Audio")] AudioClip[] joySounds;
        [SerializeField] AudioClip[] sadnessSounds;

        new Collider2D collider2D;
        Rigidbody2D rigidbody2D;

        SpaceShipAttackBehaviour spaceShipAttackBehaviour;
        Parent3dModelRotator parent3dModelRotator;


        float currentHealth;

        /// <summary>
        /// Set in Start from whether a SpaceFlyComicsController exists; it decides whether death
        /// ends the level as success or loss.
        /// </summary>
        bool isComicsScene;

        /// <summary>
        /// Shared by joy and sadness sounds, so two sounds of either kind cannot start within 2
        /// seconds of each other.
        /// </summary>
        float timeNextSound;

        public List<ParticleSystem> fires;
        public Transform x_TurbinesFires;

        [HideInInspector] public bool isMovementAllowed;

        Vector2 targetPosition;

        bool hasBeenHit;


        void OnDestroy()
        {
            Instance = null;
        }


        void Awake()
        {
            Instance = this;
            collider2D = GetComponent<Collider2D>();
            rigidbody2D = GetComponent<Rigidbody2D>();
            spaceShipAttackBehaviour = GetComponent<SpaceShipAttackBehaviour>();
            parent3dModelRotator = GetComponent<Parent3dModelRotator>();
            hasBeenHit = false;
        }

        void Start()
        {
            currentHealth = maxHealth;
            
            SetMovememnt(true);

            isComicsScene = GameController.SpaceFlyComicsController.instance != null;
        }

        void OnEnable()
        {
            // Resets the target on enable so the ship does not drift toward a stale position.
            targetPosition = rigidbody2D.position;
        }


        void FixedUpdate()
        {
            parent3dModelRotator.PerformFixedUpdateLogic();

            if (isMovementAllowed)
            {
                // Example: with offsets (3, 5), a target of (4, -6) becomes (3, -5).
                targetPosition = new Vector2(Mathf.Clamp(targetPosition.x, -offsets.x, offsets.x),
                                             Mathf.Clamp(targetPosition.y, -offsets.y, offsets.y));
                // Maximum step is 10 × fixedDeltaTime, so the speed is 10 units per second; at
                // 0.02 s per step that is 0.2 units per step.
                rigidbody2D.MovePosition(Vector2.MoveTowards(rigidbody2D.position,
                                                             targetPosition,
                                                             1 * Time.fixedDeltaTime * 10));
            }
        }

        public void DoubleFireRate()
        {
            spaceShipAttackBehaviour.DoubleFireRate();
        }

        public void ActivateRageRockets()
        {
            spaceShipAttackBehaviour.ActivateRageRockets();
        }

        public void AddHealth()
        {
            cureEffect.Play();
            currentHealth = maxHealth;
            healthBar.SetHealth(1f);
        }

        public void MakeDamage(int damage)
        {
            hasBeenHit = true;

            currentHealth -= damage;
            // The ratio can go below 0 when damage exceeds the remaining health; it is passed on
            // unchanged.
            float hpRatio = currentHealth / maxHealth;
            healthBar.SetHealth(hpRatio);


            Vibration.Vibrate(250);

            // On death the ship object is deactivated, yet the rest of this method still runs, so
            // the damage frame and sadness sound are still triggered.
            if (currentHealth <= 0)
            {
                isMovementAllowed = false;
                explosions.ActivateEffect(transform.position);
                gameObject.SetActive (false);
                spaceShipAttackBehaviour.StopFireSound();
                if (isComicsScene)
                {
                    // In the comics scene, losing the ship still ends the level successfully.
                    SpaceFlyComicsController.instance.EndLevelSuccess();
                }
                else
                {
                    SpaceFlyController.instance.EndLevelLoss();
                }
            }

            if (screanSmoothUI)
            {
                screanSmoothUI.ShowDamageFrame(hpRatio);
            }

            // Only hits larger than 2 play a sadness sound.
            if (damage > 2f)
            {
                PlaySadnessSound();
            }
        }

        public void UpdateHealthUI()
        {
            // The percentage is truncated, not rounded: 37/50 = 0.74 shows "74%", and 0.999 shows
            // "99%".
            float hpratio = currentHealth / maxHealth;
            if (hpratio >= 1)
                shipHealthIndicatorText.text = "100%";
            else if (hpratio <= 0)
                shipHealthIndicatorText.text = "0%";
            else
                shipHealthIndicatorText.text = ((int)(hpratio * 100)).ToString() + "%";
        }

        public void PlayJoySound()
        {
            PlayRandomSound(joySounds);
        }

        public void PlaySadnessSound()
        {
            PlayRandomSound(sadnessSounds);
        }

        void PlayRandomSound(AudioClip[] sounds)
        {
            // Returns without playing when the array is empty or when 2 s have not yet passed
            // since the last sound.
            if (sounds.Length == 0 || Time.time < timeNextSound)
                return;

            timeNextSound = Time.time + 2f;
            AudioController.PlaySound(sounds[Random.Range(0, sounds.Length)], AudioController.StreamGroup.FX);
        }

        public void ActivateShield()
        {
            StartCoroutine(ActivateShieldCoroutine());
        }

        public bool HasBeenHitSinceLevelStart() { return hasBeenHit; }

        /// <summary>
        /// The collider is off for SHIELD_TIME seconds, so the ship gets no trigger contacts while
        /// the shield shows.
        /// </summary>
        IEnumerator ActivateShieldCoroutine()
        {
            shield.SetActive(true);
            collider2D.enabled = false;
            yield return new WaitForSeconds(Constants.SHIELD_TIME);
            collider2D.enabled = true;
            shield.SetActive(false);
        }

        public void SetTargetPosition(Vector2 newPosition)
        {
            targetPosition = newPosition;
        }

        public void SetMovememnt(bool isMove)
        {
            isMovementAllowed = isMove;

            // Snaps the target to the current position so switching movement on or off never
            // triggers a jump, and enables the camera controller only while moving.
            targetPosition = rigidbody2D.position;
            cameraControll.enabled = isMove;
        }
    }
}
