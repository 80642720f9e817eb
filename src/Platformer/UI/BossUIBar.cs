/*
 * Drives the boss health bar, sliding its panel in and out with DOTween relative to the canvas
 * height and showing the boss's health as a slider value. SetParams makes the bar the boss
 * StatsSystem's health indicator, so later health changes arrive through UpdateHealthBar, and it
 * hooks damage popups only when damage display is enabled at that moment.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Platformer.Stats;

namespace Platformer.UI
{
    [DisallowMultipleComponent]
    public class BossUIBar : PopupTextOnEntity, Stats.IHealthIndicatorHandler
    {
        [SerializeField]
        private RectTransform bossBarTran;

        [SerializeField]
        private Image bossHealthFillImage;

        [SerializeField]
        private Slider bossHealthValue;

        protected void Start()
        {
        }

        public void SetHealthColor(Color healthColor)
        {
            bossHealthFillImage.color = healthColor;
        }

        public void SetParams(Color healthColor, StatsSystem statsSystem)
        {
            statsSystem.HealthIndicator = this;

            SetHealthColor(healthColor);

            if(GameSettings.IsDmgEnabled())
            {
                statsSystem.OnTakeDamage += StatsSystem_OnTakeDamage;
            }

            // The slider starts full for each new boss.
            bossHealthValue.value = 1;
        }

        public void ShowBossUIBar()
        {
            bossBarTran.gameObject.SetActive(true);
            // Killing a running hide tween keeps its OnComplete from deactivating the bar right
            // after it was shown.
            bossBarTran.DOKill();
            // The target Y is 0.444 of canvas height, e.g. about 479.5 for a 1080-high canvas; the
            // tween lasts one second and snaps to whole units.
            bossBarTran.DOLocalMoveY(PlatformerUI.Instance.canvasTransform.sizeDelta.y * 0.444f, 1, true);
        }

        public void ShowBossUIBar(Color healthColor, StatsSystem statsSystem)
        {
            ShowBossUIBar();
            SetParams(healthColor, statsSystem);
        }
         
        public void HideBossUIBar()
        {
            bossBarTran.DOKill();
            // Hiding moves above the shown position, to 648 on a 1080-high canvas, and deactivates
            // the bar only after the tween completes.
            bossBarTran.DOLocalMoveY(PlatformerUI.Instance.canvasTransform.sizeDelta.y * 0.6f, 1, true).OnComplete(() => bossBarTran.gameObject.SetActive(false));
        }

        public void UpdateHealthBar(bool isIncreasedHealt, float healthPercent)
        {
            // Both increases and decreases write the fraction straight into the slider.
            bossHealthValue.value = healthPercent;
        }

        #region System Methods

        private void DisableBossBar()
        {
            this.bossBarTran.gameObject.SetActive(false);
        }

        #endregion

    }
}
