/*
 * Fires a weapon as particle systems and turns particle collisions into damage. Particles that hit
 * anything not tagged "Ground" call TakeDamage with the stored damage and effect. The first
 * particle system leads: its duration is the cooldown between activations, and it is the one
 * played and stopped. SingleActivate plays one non-looping burst. Activate and ActivateAmmunition
 * switch the systems to looping on the first activation after a stop and keep them playing until
 * Deactivate, and play a shot sound each time the cooldown allows. The ammunition variants also go
 * through an IWeaponAmmunition.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Platformer.Attack
{
    public class BulletsParticleControll : MonoBehaviour
    {
        [SerializeField] private float damage;
        private bool isAttacking;
        [SerializeField] private bool rotationTransform = true;
        [SerializeField] private float volumeSounds = 0.35f;
        [SerializeField] private AudioClip[] shootSounds = null;
        [SerializeField] private AudioClip loopBackgroundSound = null;
        [SerializeField] private List<ParticleSystem> attackParticles = new List<ParticleSystem>();
        private AudioSource loopBackroudSource;
        /// <summary>
        /// Stays null until InitSoundSource runs. PlayAttackSound calls InitSoundSource on its
        /// first failure.
        /// </summary>
        public AudioSource audioSource { get; private set; }

        private float timeNextActivate;

        /// <summary>
        /// Filled only by GetEffect, so until that runs, hits pass a null effect.
        /// </summary>
        private IUniqueAttack weaponEffectComponent;
        /// <summary>
        /// Filled only by GetAmmunition. While it is null, ActivateAmmunition throws and falls back
        /// to firing without ammunition.
        /// </summary>
        private IWeaponAmmunition weaponAmmunition;

        private void Awake()
        {
            // With no systems assigned, the component's own ParticleSystem becomes element 0, the
            // one every method uses.
            if (attackParticles.Count == 0)
                attackParticles.Add(GetComponent<ParticleSystem>());
        }

        private void OnParticleCollision(GameObject other)
        {
            if (other.CompareTag("Ground"))
                return;
            var entity = other.GetComponent<ITakeDamageHandler>();
            if (entity != null)
                entity.TakeDamage(damage, weaponEffectComponent);
        }

        private void OnDestroy()
        {
            // The source is made through AudioPlatformer for this weapon, so it is removed with
            // it.
            if (audioSource)
                Destroy(audioSource);
        }

        public IUniqueAttack GetEffect()
        {
            if (weaponEffectComponent == null)
                weaponEffectComponent = GetComponent<IUniqueAttack>();
            return weaponEffectComponent;
        }

        public IWeaponAmmunition GetAmmunition()
        {
            if (weaponAmmunition == null)
                weaponAmmunition = GetComponent<IWeaponAmmunition>();
            return weaponAmmunition;
        }

        public float Duration
        {
            get { return attackParticles[0].duration; }
        }

        public BulletsParticleControll Init(float damage)
        {
            this.damage = damage;
            return this;
        }

        public bool IsTimeNextAttack()
        {
            // Strict comparison, so an attack is allowed only once Time.time has passed the stored
            // moment.
            return timeNextActivate < Time.time;
        }

        #region Bullets

        public void SingleActivate(float angle, bool direction)
        {
            // Switches to non-looping first so the burst ends by itself. Play(true) includes child
            // systems.
            SetLoopParticle(false);
            UpdateAngle(angle, direction);
            PlayAttackSound();
            attackParticles[0].Play(true);
        }

        public void Activate(float angle, bool direction)
        {
            UpdateAngle(angle, direction);
            Activate();
        }

        public void Activate()
        {
            if (IsTimeNextAttack())
            {
                // The cooldown equals the lead system's duration. Example: with a 0.2 s duration
                // and a call every frame, this fires at most five times a second, each time with a
                // shot sound.
                timeNextActivate = Time.time + Duration;
                ActivateBullets();
            }
        }

        private void ActivateBullets()
        {
            PlayAttackSound();
            // Only the first activation after Deactivate turns looping on and starts the particles
            // and background loop. Later calls only add shot sounds.
            if (!isAttacking)
            {
                isAttacking = true;
                SetLoopParticle(true);
                PlayLoopBgSound();
                attackParticles[0].Play(true);
            }
        }

        /// <summary>
        /// With ammunition, one unit is spent per cooldown. Without it, the empty sound plays at
        /// the same cooldown rate. IsEnoughAmmunition can itself stop the bullets when it finds the
        /// weapon empty.
        /// </summary>
        public void ActivateAmmunition(float angle, bool direction)
        {
            try
            {
                if (weaponAmmunition.IsEnoughAmmunition())
                {
                    UpdateAngle(angle, direction);
                    if (IsTimeNextAttack())
                    {
                        timeNextActivate = Time.time + Duration;
                        weaponAmmunition.UseAmmunition();
                        ActivateBullets();
                    }
                }
                else
                {
                    if (IsTimeNextAttack())
                    {
                        timeNextActivate = Time.time + Duration;
                        weaponAmmunition.PlayNoAmmunSound();
                    }
                }
            }
            catch
            {
                // Any exception here, including a null weaponAmmunition, is logged and the shot is
                // fired without ammunition.
                Debug.LogError("Catch return: Must add component IWeaponAmmunition or use method Activate(angle, direction)!");
                Activate(angle, direction);
            }
        }

        /// <summary>
        /// Same as the overload above, but the current angle is kept.
        /// </summary>
        public void ActivateAmmunition()
        {
            try
            {
                if (weaponAmmunition.IsEnoughAmmunition())
                {
                    if (IsTimeNextAttack())
                    {
                        timeNextActivate = Time.time + Duration;
                        weaponAmmunition.UseAmmunition();
                        ActivateBullets();
                    }
                }
                else
                {
                    if (IsTimeNextAttack())
                    {
                        timeNextActivate = Time.time + Duration;
                        weaponAmmunition.PlayNoAmmunSound();
                    }
                }
            }
            catch
            {
                Debug.LogError("Catch return: Must add component IWeaponAmmunition or use method Activate(angle, direction)!");
                Activate();
            }
        }

        public void Deactivate()
        {
            isAttacking = false;
            // Stop(true) stops child systems too. The next Activate restarts the loop because
            // isAttacking is cleared.
            attackParticles[0].Stop(true);
            if (loopBackroudSource)
                loopBackroudSource.Stop();
        }

        public void UpdateAngle(float angle, bool direction)
        {
            if (rotationTransform)
                transform.eulerAngles = new Vector3(angle, direction ? 90 : -90, transform.eulerAngles.z);
        }

        private void SetLoopParticle(bool isLoop)
        {
            // Only the lead system is checked, so all systems are assumed to share one loop
            // setting.
            if (attackParticles[0].loop == isLoop)
                return;

            foreach (var item in attackParticles)
                item.loop = isLoop;
        }

        private void PlayAttackSound()
        {
            // With no clips there is nothing to play and no source is created.
            if (shootSounds.Length == 0)
                return;
            try
            {
                if (shootSounds.Length > 1)
                    audioSource.PlayOneShot(shootSounds[Random.Range(0, shootSounds.Length)]);
                else
                    audioSource.PlayOneShot(shootSounds[0]);
            }
            catch
            {
                // The first call throws while audioSource is still null. The catch creates the
                // source, whose clip is shootSounds[0], and plays it with Play.
                InitSoundSource();
                audioSource.Play();
            }
        }
        public BulletsParticleControll InitSoundSource()
        {
            if (shootSounds.Length > 0)
            {
                audioSource = AudioPlatformer.Instance.InitAudioSource(shootSounds[0], AudioPlatformer.AudioGroups.Attack, false, volumeSounds);
                // Unity priority runs from 0 (most important) to 256, so 200 ranks these shots
                // low.
                audioSource.priority = 200;
            }
            return this;
        }

        private void PlayLoopBgSound()
        {
            // Reuses the loop source once it exists and creates it only on first need.
            if (loopBackroudSource)
                loopBackroudSource.Play();
            else if (loopBackgroundSound)
            {
                loopBackroudSource = AudioPlatformer.Instance.InitAudioSource(loopBackgroundSound, AudioPlatformer.AudioGroups.Attack, true, 0.5f);
                if (loopBackroudSource)
                    loopBackroudSource.Play();
            }
        }

        #endregion
    }
}
