/*
 * Gives the player the laser gun once, when they enter the robot's trigger, and records the unlock
 * and equip through SaveManager. If the weapon is already unlocked at Start, the quest is
 * deactivated at once. The robot then shows its active animation without handing anything over.
 * Deactivation disables the box collider, hides the weapon sprite and starts an idle sound every 4
 * s. That sound loop ends itself after its eleventh call.
 */
using UnityEngine;

namespace Platformer.LevelLogic
{
    public class RobotQuestWeapon : MonoBehaviour
    {
        public Animation robotAnimation;
        public string activeAnimationName = "QuestRobotKillSprut";
        public SpriteRenderer weaponRendere;
        public AudioSource robotAudioSources;
        public AudioClip welcomeAudio;

        /// <summary>
        /// Cleared by DeactivateQuest, so the unlock in OnTriggerEnter2D can run at most once.
        /// </summary>
        private bool isActive = true;

        /// <summary>
        /// Set on entry and cleared on exit, so the welcome sound plays once per visit rather than
        /// once per overlapping trigger event.
        /// </summary>
        private bool enterOnce;
        private int soundRepeating;
        private void Start()
        {
            if (SaveManager.IsUnlockWeapon(AttackType.LaserGun))
            {
                DeactivateQuest();
            }
            AudioPlatformer.Instance.RegistrAudioSource(robotAudioSources, AudioPlatformer.AudioGroups.Effect, 1f, false);
        }
        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (!enterOnce && collision.CompareTag("Player"))
            {
                enterOnce = true;
                AudioPlatformer.Instance.PlaySoundShortAtPoint(welcomeAudio, AudioPlatformer.AudioGroups.Effect,
                    transform.position, 1f);
                if (isActive)
                {
                    // Deactivation runs before the unlock; the quest is marked inactive even if
                    // the save calls that follow fail.
                    DeactivateQuest();
                    GetWeaponPlayer();
                }
            }
        }
        private void OnTriggerExit2D(Collider2D collision)
        {
            if (collision.CompareTag("Player"))
            {
                enterOnce = false;
            }
        }

        private void DeactivateQuest()
        {
            isActive = false;
            GetComponent<BoxCollider2D>().enabled = false;
            robotAnimation.Play(activeAnimationName);
            InvokeRepeating("PlayRobotIdleSound", 0f, 4f);
            weaponRendere.enabled = false;
        }

        private void GetWeaponPlayer()
        {
            SaveManager.UnlockWeapon(AttackType.LaserGun);
            SaveManager.EquipWeapon(AttackType.LaserGun);
        }

        private void PlayRobotIdleSound()
        {
            // The counter still advances while sounds are disabled, so the loop ends on schedule
            // either way.
            if (GameSettings.IsSoundsEnabled())
            {
                robotAudioSources.Play();
            }

            // Starting from 0, the eleventh call brings this to 11. That call stops the clip,
            // destroys the AudioSource component and cancels the repeat, about 40 s after the
            // first call.
            soundRepeating += 1;
            if (soundRepeating > 10)
            {
                robotAudioSources.Stop();
                Destroy(robotAudioSources);
                CancelInvoke("PlayRobotIdleSound");
            }
        }
    }
}
