/*
 * Tracks weapon ammunition as a fraction, normally between 0 and 1. InitAmmunition must run first
 * because every other method uses the bullets controller and the visual handler it stores.
 * UseAmmunition subtracts the usage. IsEnoughAmmunition latches needReload, stops the bullets and
 * reports empty once the value leaves 0..1. ReloadAmmunition waits 0.5 s, then refills at the
 * usage rate per frame and clears the latch. Example: start 1, usage 0.3 gives 0.7, 0.4, 0.1, then
 * -0.2, so the fourth check (at 0.1) passes and the fifth fails.
 */
using System.Collections;
using UnityEngine;

namespace Platformer.Attack
{
    public class CalculateAmmunitionWeapon : MonoBehaviour, IWeaponAmmunition
    {
        [SerializeField, Range(0, 1)] private float startAmmunitionValue = 1;
        [SerializeField] private AudioClip emptyAmmunitionSount;
        [SerializeField] private AudioClip reloadAmmunitionSount;

        private float ammunitionUsage;
        private float currAmmunitionValue;
        private Coroutine reloadAction;

        /// <summary>
        /// Once set, all shots are refused until a reload finishes, even though the value is
        /// refilled gradually.
        /// </summary>
        private bool needReload;
        public bool IsNowReloading { get; private set; }

        public IAmmunitionEvents visualHandler;
        private BulletsParticleControll bulletsController;

        public void InitAmmunition(BulletsParticleControll bulletsController, float ammunitionUsage, IAmmunitionEvents visualHandler)
        {
            this.bulletsController = bulletsController;
            this.ammunitionUsage = ammunitionUsage;
            this.visualHandler = visualHandler;
            currAmmunitionValue = startAmmunitionValue;
            visualHandler.OnChangeAmmunition(startAmmunitionValue);
        }

        public bool IsEnoughAmmunition()
        {
            if (needReload)
                return false;

            // The value is checked before use, so the last allowed shot can take it below 0.
            if (currAmmunitionValue < 0 || currAmmunitionValue > 1)
            {
                needReload = true;
                bulletsController.Deactivate();
                visualHandler.OnAmmunitionEmpty();
                return false;
            }
            return true;
        }

        public void UseAmmunition()
        {
            currAmmunitionValue -= ammunitionUsage;
            visualHandler.OnChangeAmmunition(currAmmunitionValue);
        }

        public void ReloadAmmunition()
        {
            // The coroutine sets IsNowReloading only after its 0.5 s wait. A repeated call during
            // the wait stops the pending coroutine and restarts the delay.
            if (!IsNowReloading && currAmmunitionValue != startAmmunitionValue)
            {
                if (reloadAction != null)
                    StopCoroutine(reloadAction);
                reloadAction = StartCoroutine(ReloadAmmunitionAction());
            }
        }

        private IEnumerator ReloadAmmunitionAction()
        {
            yield return new WaitForSeconds(0.5f);
            IsNowReloading = true;
            PlayReloadAmmunSound();
            while (currAmmunitionValue != startAmmunitionValue)
            {
                // MoveTowards lands exactly on the start value, so the loop ends. Example: from
                // -0.2 at 0.3 per frame, it takes four frames: 0.1, 0.4, 0.7, 1.0.
                currAmmunitionValue = Mathf.MoveTowards(currAmmunitionValue, startAmmunitionValue, Mathf.Abs(ammunitionUsage));
                visualHandler.OnChangeAmmunition(currAmmunitionValue);
                yield return null;
            }
            needReload = IsNowReloading = false;
            visualHandler.OnReloadAmmunition();
            reloadAction = null;
        }

        /// <summary>
        /// Plays through the bullets controller's audio source. An exception, such as a missing
        /// source, is only logged.
        /// </summary>
        public void PlayNoAmmunSound()
        {
            try
            {
                bulletsController.audioSource.PlayOneShot(emptyAmmunitionSount);
            }
            catch
            {
                Debug.LogError("Catch return: PlayNoAmmunSound");
            }

        }
        public void PlayReloadAmmunSound()
        {
            try
            {
                bulletsController.audioSource.PlayOneShot(reloadAmmunitionSount);
            }
            catch
            {
                Debug.LogError("Catch return: PlayReloadAmmunSound");
            }

        }
    }
}
