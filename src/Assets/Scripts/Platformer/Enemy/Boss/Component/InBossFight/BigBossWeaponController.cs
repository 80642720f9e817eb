/*
 * Controls one boss weapon that swings between two Z angles, plays a scan or fire particle, and
 * flickers between two sprites while firing. RotateWeapon tweens to targetRotation and then swaps
 * it with currentRotation, so each call heads for the opposite angle. isReady flips when each
 * swing finishes. Attack starts a repeating sprite swap. Stop ends firing and swings back only
 * when isReady is set, so a Stop issued mid-swing leaves the sprite swapping running.
 */
namespace Platformer.Enemy
{
    using DG.Tweening;
    using UnityEngine;

    public class BigBossWeaponController : MonoBehaviour
    {
        public ParticleSystem weaponParticle;
        public ParticleSystem scanParticle;
        public float targetRotation;
        float currentRotation;
        [Header("Change sprite")]
        public SpriteRenderer spriteRenderer;
        public Sprite secondSprite;
        bool isFire;
        bool isReady;
        public float delayChange = 0.3f;

        void Start()
        {
            currentRotation = transform.eulerAngles.z;
        }

        /// <summary>
        /// The angle is compared exactly, so calling again once the weapon sits at its target does
        /// nothing and does not swap the angles.
        /// </summary>
        public void RotateWeapon()
        {
            if (this.transform.eulerAngles.z == targetRotation)
                return;

            // Example: start at Z 0 with targetRotation 90. The tween goes to 90, then
            // targetRotation becomes 0 and isReady becomes true, so the next call swings back to 0
            // and sets isReady false.
            transform.DORotate(new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, targetRotation), 1f).OnComplete(() => {
                isReady = !isReady;
            });

            float buffRotat = currentRotation;
            currentRotation = targetRotation;
            targetRotation = buffRotat;
        }

        public void Attack()
        {
            if (secondSprite && spriteRenderer)
            {
                // Repeats every delayChange seconds from now on, and only when both the sprite and
                // renderer are assigned.
                InvokeRepeating("ChangeSprite", 0, delayChange);
            }

            scanParticle.Stop();
            weaponParticle.Play(true);
            isFire = true;
        }

        public void Stop()
        {
            this.weaponParticle.Stop(true);
            this.scanParticle.Stop();

            // isReady is true only after a completed forward swing, so this swing brings the
            // weapon back to its resting angle.
            if (isReady)
            {
                CancelInvoke("ChangeSprite");
                RotateWeapon();
                isFire = false;
            }
        }

        public void StartScan()
        {
            this.RotateWeapon();
            this.scanParticle.Play(true);
        }

        /// <summary>
        /// Exchanges the shown sprite with secondSprite on each call, so they alternate, and
        /// cancels its own repeat once isFire is cleared.
        /// </summary>
        void ChangeSprite()
        {
            if (isFire)
            {
                var buffSR = spriteRenderer.sprite;
                spriteRenderer.sprite = secondSprite;
                secondSprite = buffSR;
            }
            else
            {
                CancelInvoke("ChangeSprite");
            }
        }
    }
}
