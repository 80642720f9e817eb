/*
 * Keeps the count of one consumable in the loot panel and drives its button visuals, while the
 * ILootComponent on the same object supplies the item's behaviour. Start reads the saved count,
 * PickUp adds to it and may use one at once, and OnClickLoot spends one through Apply followed by
 * UseOne. IsPossibilityToUse both checks and refreshes: it slides the element off screen at zero,
 * brings it back when stock returns, and tints the image by whether the item can be used now. The
 * count is saved only when SaveCurrentValue is called.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Platformer.UI
{
    [System.Serializable]
    [RequireComponent(typeof(Button))]
    public class LootInPanelConsumable : MonoBehaviour
    {
        public int amount;
        [SerializeField]
        private Text amountText;
        [SerializeField]
        private Image lootImage;
        [SerializeField]
        private Sprite errorUsageSprite;
        [SerializeField]
        private AudioClip pickUpSound;
        [SerializeField]
        private AudioClip useSound;
        [SerializeField]
        private bool lootInTopPanel;

        private Button lootButton;
        private ILootComponent lootComponent;
        private float defaultYPosition;
        /// <summary>
        /// Tracks whether the element sits in its on-screen slot, so hide and show run only on a
        /// change.
        /// </summary>
        private bool isVisible = true;

        private void Awake()
        {
            lootButton = GetComponent<Button>();
            if (!lootImage)
            {
                lootImage = GetComponent<Image>();
            }

            lootComponent = GetComponent<ILootComponent>();
        }

        private void Start()
        {
            // The resting y is captured before any hide, since HideElement and ShowElement both
            // offset from it.
            defaultYPosition = transform.localPosition.y;
            LoadAmountFromPrefs();
        }

        public void LoadAmountFromPrefs()
        {
            amount = lootComponent.LoadAmountPrefs();
            SetAmountInText();
            // Called for its effect on visibility and tint; the result is ignored.
            IsPossibilityToUse();
        }

        public void SaveCurrentValue()
        {
            lootComponent.SaveAmountPrefs(amount);
        }

        public void OnClickLoot()
        {
            if (IsPossibilityToUse())
            {
                if (lootComponent.Apply())
                {
                    UseOne();
                }
            }
        }

        public void PickUp(int amount)
        {
            this.amount += amount;

            float directionY = lootInTopPanel ? 1 : -1;

            PlatformerUI.Instance.helpMessage.ShowMessageToPoint(lootImage.sprite, lootImage.transform.position, directionY);
            AudioPlatformer.Instance.PlaySoundShort(pickUpSound, AudioPlatformer.AudioGroups.Effect);

            lootComponent.OnPickUp(amount);
            SetAmountInText();
            IsPossibilityToUse();

            // this.amount equals the added amount only when the count was zero before the pickup,
            // so only the first item of a fresh stack can be used automatically.
            if ((this.amount == amount)
                && lootComponent.IsNeedUseFirstItem()
                && lootComponent.IsCanNowUsed()
                && lootComponent.Apply())
            {
                UseOne();
            }
        }

        public void ShowErrorMessage()
        {
            PlatformerUI.Instance.helpMessage.ShowMessage(errorUsageSprite, transform.position);
        }

        public string GetLootName()
        {
            return lootComponent.GetLootName();
        }

        public void UseOne()
        {
            amount--;

            AudioPlatformer.Instance.PlaySoundShort(useSound, AudioPlatformer.AudioGroups.PlayerSounds);
            PlatformerUI.Instance.helpMessage.ShowMessage(lootImage.sprite, transform.position);
            SetAmountInText();
            IsPossibilityToUse();
        }

        /// <summary>
        /// All-or-nothing: returns false and leaves the count unchanged when fewer than amount are
        /// held; unlike UseOne, it does not refresh visibility.
        /// </summary>
        public bool ReduceAmount(int amount)
        {
            if (this.amount < amount)
            {
                return false;
            }

            this.amount -= amount;
            SetAmountInText();
            return true;
        }

        public Sprite GetPickOneSprite()
        {
            return lootImage.sprite;
        }

        public bool IsPossibilityToUse()
        {
            if (amount < 1)
            {
                if (isVisible)
                {
                    HideElement();
                }

                return false;
            }
            else if (!isVisible)
            {
                ShowElement();
            }

            bool result = lootComponent.IsCanNowUsed();

            if (result)
            {
                lootImage.color = lootButton.colors.normalColor;
            }
            else
            {
                lootImage.color = lootButton.colors.disabledColor;
            }

            return result;
        }

        public void ReminderUpdate(float value)
        {
            // A value of 0 gives half size, 0.5 gives normal size and 1 gives 1.5 times.
            lootImage.rectTransform.localScale = (0.5f + value) * Vector3.one;
        }

        public void RefreshReminderUpdate()
        {
            lootImage.rectTransform.localScale = Vector3.one;
        }

        private void HideElement()
        {
            isVisible = false;
            DOTween.Kill(transform);
            var normalPos = transform.localPosition;
            // Moves the element by 70% of the canvas height, up for the top panel and down
            // otherwise, without animation, after killing any running slide.
            normalPos.y = defaultYPosition + ((lootInTopPanel ? 1 : -1) * (PlatformerUI.Instance.canvasTransform.sizeDelta.y * 0.7f));
            transform.localPosition = normalPos;
        }

        private void ShowElement()
        {
            isVisible = true;
            // Slides back to the saved y over one second.
            transform.DOLocalMoveY(defaultYPosition, 1);
        }

        private void SetAmountInText()
        {
            // Counts of 0 and 1 show no number; 2 and above are shown.
            if (amount < 2)
            {
                amountText.text = string.Empty;
            }
            else
            {
                amountText.text = amount.ToString();
            }
        }
    }
}
