/*
 * Player health display: a fill bar with percentage text, a second bar that either trails recent
 * damage in red or flashes green for heal-over-time, and a critical state below 35% health that
 * drives low-health and breathing audio, a screen frame and a pulsing heal reminder. Start
 * registers as the player's health indicator, subscribes to damage and death events and animates
 * the bar filling from empty. The flags isDecreaseHealth, isHealingOverTime, isCriticalHealth and
 * isReminderHeal guard coroutines and repeating invokes so each is started once. indicateAddHealth
 * is shared by the damage trail and the heal-over-time display, which never run together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Platformer.UI;
using Platformer.Stats;

namespace Platformer.UI
{
    public class HealthBarPlatformer : PopupTextOnEntity, IHealthIndicatorHandler
    {
        public Image healthBarImage;
        public Image indicateAddHealth;

        [SerializeField]
        private Text textAmount;

        [SerializeField]
        private AudioClip lowHealthAudio;

        [SerializeField]
        private AudioClip breathingAudio;

        [SerializeField]
        private LootInPanelConsumable healLoot;

        /// <summary>
        /// Read and written through IsReminderHeal, whose setter starts the pulse coroutine only on
        /// a false-to-true change.
        /// </summary>
        private bool isReminderHeal;
        private bool isHealingOverTime;
        private bool isDecreaseHealth;
        private bool isCriticalHealth;

        private AudioSource lowHealthSound;
        private AudioSource breathingSound;

        private ScreanSmoothUI screanSmoothUI;

        protected void Start()
        {
            InitHeartAudio();

            screanSmoothUI = PlatformerUI.Instance.screanSmoothUI;

            // PlayerController.CurrentPlayer must already exist when Start runs.
            var statsPlayer = PlayerController.CurrentPlayer.statsPlayer;
            statsPlayer.HealthIndicator = this;
            statsPlayer.OnTakeDamage += OnTakeDamage;
            statsPlayer.OnDied += PlayerStats_OnDied;
            StartCoroutine(FillingBar());
        }

        private void PlayerStats_OnDied(StatsSystem statsPlayer)
        {
            float healthPercent = statsPlayer.CurrentHealthPercent();
            // Death only refreshes fill and text; critical audio and the reminder are left as they
            // are.
            UpdateHealthAmount(healthPercent);
        }

        public void Heal(float percent)
        {
            UpdateHealthAmount(percent);
            CheckCriticalHealthSate(percent);

            if (IsReminderHeal)
            {
                IsReminderHeal = false;
                healLoot.RefreshReminderUpdate();
            }

            // Stopping by string name works because DecreaseHealthIndicate is always started by
            // name.
            StopCoroutine("DecreaseHealthIndicate");
            isDecreaseHealth = false;
        }

        public void OnTakeDamage(StatsSystem.DamageEventHandler damageEventHandler)
        {
            if (GameSettings.IsDmgEnabled())
            {
                StatsSystem_OnTakeDamage(damageEventHandler);
            }

            float healthPercent = PlayerController.CurrentPlayer.statsPlayer.CurrentHealthPercent();

            // The trail copies the old fill before UpdateHealthAmount lowers the main bar, so the
            // red strip shows the lost health; it never starts during heal-over-time or while a
            // trail is already running.
            if (!isHealingOverTime && !isDecreaseHealth)
            {
                indicateAddHealth.fillAmount = healthBarImage.fillAmount;
                isDecreaseHealth = true;
                indicateAddHealth.color = new Color32(255, 83, 83, 255);
                StartCoroutine("DecreaseHealthIndicate");
            }

            UpdateHealthAmount(healthPercent);
            CheckCriticalHealthSate(healthPercent);
            // The reminder appears below 50%, earlier than the 35% critical state, e.g. at 40%
            // with a usable heal item; otherwise an active reminder is cleared.
            if (healLoot.IsPossibilityToUse() && healthPercent < 0.5f)
            {
                IsReminderHeal = true;
            }
            else if (IsReminderHeal)
            {
                IsReminderHeal = false;
                healLoot.RefreshReminderUpdate();
            }
        }

        /// <summary>
        /// Does the same as OnTakeDamage but with a supplied percentage and no damage popup.
        /// </summary>
        public void TakeDamage(float percent)
        {
            if (!isHealingOverTime && !isDecreaseHealth)
            {
                indicateAddHealth.fillAmount = healthBarImage.fillAmount;
                isDecreaseHealth = true;
                indicateAddHealth.color = new Color32(255, 83, 83, 255);
                StartCoroutine("DecreaseHealthIndicate");
            }

            UpdateHealthAmount(percent);
            CheckCriticalHealthSate(percent);
            if (healLoot.IsPossibilityToUse() && percent < 0.5f)
            {
                IsReminderHeal = true;
            }
            else if (IsReminderHeal)
            {
                IsReminderHeal = false;
                healLoot.RefreshReminderUpdate();
            }
        }

        public void EnableHOTIndicate(float percent)
        {
            if (isHealingOverTime)
            {
                SetHOTIndicate(percent);
            }
            else
            {
                isHealingOverTime = true;
                // The flashing coroutine ends on its own once isHealingOverTime turns false.
                StartCoroutine(FlashingIndicate(indicateAddHealth, () => isHealingOverTime));
                indicateAddHealth.color = new Color32(166, 255, 163, 255);
                SetHOTIndicate(percent);
            }
        }

        public void SetHOTIndicate(float percent)
        {
            // Ignored outside heal-over-time; values above a full bar are clamped to 1.
            if (isHealingOverTime) indicateAddHealth.fillAmount = Mathf.Min(percent, 1);
        }

        public void StopHOTIndicate()
        {
            // The flashing coroutine notices the cleared flag on its next frame and stops.
            indicateAddHealth.fillAmount = 0;
            isHealingOverTime = false;
        }

        public void CheckCriticalHealthSate(float healthPercent)
        {
            if (healthPercent < 0.35f)
            {

                if (!isCriticalHealth)
                {
                    isCriticalHealth = true;
                    PlayerController.CurrentPlayer.playerSounds.PlayTakeDamage();
                    screanSmoothUI.SetCriticalFrameEnable(true);
                    // Breathing first plays after 2.5 seconds and then every 15 seconds until
                    // critical health ends.
                    InvokeRepeating("PlayPlayerBreathingSound", 2.5f, 15);
                    lowHealthSound.Play();
                }

                // Lower health gives a slower sound, e.g. 30% gives pitch 1.0 and 10% gives 0.6;
                // this pitch also sets the reminder pulse speed.
                lowHealthSound.pitch = 0.4f + healthPercent * 2;
            }
            else if (isCriticalHealth)
            {
                isCriticalHealth = false;
                // Leaving critical health also clears the heal reminder and its visual pulse.
                IsReminderHeal = false;
                healLoot.RefreshReminderUpdate();
                screanSmoothUI.SetCriticalFrameEnable(false);
                CancelInvoke("PlayPlayerBreathingSound");
                StopPlayerBreathingSound();
                lowHealthSound.Stop();
            }
        }

        public void PlayPlayerBreathingSound()
        {
            breathingSound.Play();
        }

        public void StopPlayerBreathingSound()
        {
            breathingSound.Stop();
        }

        #region System Methods

        private void UpdateHealthAmount(float percent)
        {
            // The cast truncates, so 0.999 shows as "99%".
            textAmount.text = (int)(percent * 100) + "%";
            healthBarImage.fillAmount = percent;
        }

        private void InitHeartAudio()
        {
            lowHealthSound = AudioPlatformer.Instance.InitAudioSource(lowHealthAudio, AudioPlatformer.AudioGroups.Important, true);
            breathingSound = AudioPlatformer.Instance.InitAudioSource(breathingAudio, AudioPlatformer.AudioGroups.Important);
            // In Unity's AudioSource priority 0 is the most important, so breathing ranks just
            // above the low-health loop.
            lowHealthSound.priority = 1;
            breathingSound.priority = 0;
        }

        private bool IsReminderHeal
        {
            get
            {
                return isReminderHeal;
            }
            set
            {
                if (value)
                {
                    if (!isReminderHeal)
                    {
                        isReminderHeal = true;
                        StartCoroutine(ReminderHealIndicate());
                    }
                    else
                    {
                        // Already reminding, so no second coroutine is started.
                        return;
                    }
                }
                else
                {
                    isReminderHeal = false;
                }
            }
        }

        private IEnumerator ReminderHealIndicate()
        {
            while (isReminderHeal)
            {
                float speed = 5 * lowHealthSound.pitch;
                // Sine and cosine each lie in -1 to 1, so the value ranges from 0 to 4/3; at pitch
                // 1 the speed is 5 radians per second.
                float heartbeatValue = (2 + Mathf.Sin(speed * Time.time) + Mathf.Cos(speed * 2 * Time.time)) / 3;
                healLoot.ReminderUpdate(heartbeatValue);
                screanSmoothUI.UpdateCriticalHealthFrame(heartbeatValue - 0.4f);

                yield return null;
            }
        }

        private IEnumerator DecreaseHealthIndicate()
        {
            // The trail holds for one second, then shrinks half a bar per second, e.g. from 0.8 to
            // 0.5 in 0.6 seconds.
            yield return new WaitForSeconds(1);

            while (isDecreaseHealth && indicateAddHealth.fillAmount > healthBarImage.fillAmount)
            {
                indicateAddHealth.fillAmount -= Time.deltaTime / 2;
                yield return null;
            }

            isDecreaseHealth = false;
            // Zero fill hides the trail until the next damage.
            indicateAddHealth.fillAmount = 0;
        }

        IEnumerator FillingBar()
        {
            healthBarImage.fillAmount = 0;
            textAmount.text = "100%";
            // The fill rises by one bar per second, so it takes about a second; the text reads
            // 100% whatever the real health.
            while (healthBarImage.fillAmount < 0.99F)
            {
                healthBarImage.fillAmount += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            healthBarImage.fillAmount = 1;
            // Passing 1 clears any critical state entered while the bar was filling.
            CheckCriticalHealthSate(1);
        }

        protected IEnumerator FlashingIndicate(Image targetBar, Func<bool> isEnabled)
        {
            while (isEnabled())
            {
                var targetColor = targetBar.color;
                // PingPong gives 0 to 0.5, so alpha cycles between 0.5 and 1 once per second.
                targetColor.a = Mathf.PingPong(Time.time, 0.5f) + 0.5f;
                targetBar.color = targetColor;

                yield return null;
            }
        }
        #endregion

        public void UpdateHealthBar(bool isIncreasedHealt, float healthPercent)
        {
            // Only increases go through here; decreases arrive through OnTakeDamage and
            // TakeDamage.
            if (isIncreasedHealt)
            { 
                Heal(healthPercent); 
            }
        }
    }
}
