/*
 * Drives one loot slot inside the chest panel. SetLootAmount stores the rolled sprite, type and
 * amount, and SetParams shows the slot and flies it from the chest to its resting spot, after
 * which the animator waits for a tap. OpenLoot, from a tap here or from the chest, reports to
 * OnOpenLoot and triggers the opening animation, and OnOpenAnimation reveals the icon and amount.
 * A rewarded boost raises the amount by half, rounded up. OnCloseChest credits the amount through
 * LetDrop before fading out, and RefreshState then resets and hides the slot.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using UnityEngine.EventSystems;

namespace SpaceMap.Chests
{
    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(CanvasGroup))]
    public class LootInChestUI : MonoBehaviour, IPointerDownHandler
    {
        [SerializeField] private RectTransform countainerTran;
        [SerializeField] private Image lootIcon;
        [SerializeField] private Text lootAmount;
        [SerializeField] private Text bonusAmount;
        [SerializeField] private Image backgroundImage;
        [SerializeField] private CanvasGroup backgroundGroup;
        [SerializeField] private ParticleSystem rewardedBoostParticle;

        /// <summary>
        /// Set by ChestsSystem to count the slot down; invoked from OpenLoot while the slot waits
        /// to be opened.
        /// </summary>
        public System.Action OnOpenLoot;

        private CanvasGroup lootGroup;
        private Animator animator;

        private int amount;
        private Sprite targetLootSprite;
        private LootType lootType;
        /// <summary>
        /// True from SetParams until OnOpenAnimation reveals the loot; IsWaitOpen also needs the
        /// object to be active.
        /// </summary>
        private bool isNeedOpen;
        /// <summary>
        /// Taps before this time are ignored; it is set one second after SetParams, matching the
        /// one-second flight from the chest.
        /// </summary>
        private float timeDelayAnimation;

        private Tweener changeAmount;
        private Tweener changeBonus;

        private void Awake()
        {
            animator = GetComponent<Animator>();
            lootGroup = GetComponent<CanvasGroup>();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (timeDelayAnimation < Time.time)
            {
                OpenLoot();
            }
        }

        /// <summary>
        /// Якобы сработал анимационный ивент, поэтому ищу объект сам. Вище есть метод для прямого прокликивания
        /// </summary>
        public void OnOpenAnimation()
        {
            if (isNeedOpen)
            {
                isNeedOpen = false;
                // The amount and sprite stored by SetLootAmount appear only at this point.
                SetVisualAmount(amount);
                lootIcon.sprite = targetLootSprite;
                backgroundGroup.DOFade(1, 0.5f);
            }
        }

        /// <summary>
        /// Активируем объект и подготавливаем его для будующей анимации (собираем все параметры)
        /// </summary>
        public void SetParams(Transform chestTransform, Color gradeColor)
        {
            gameObject.SetActive(true);
            // Clears any bonus text left from a previous chest.
            HideRewardetBoostAmount();
            animator.SetTrigger("ShowNew");
            backgroundImage.raycastTarget = true;
            isNeedOpen = true;
            StartCoroutine(ShowCoin(chestTransform));
            backgroundImage.color = gradeColor;
            lootGroup.DOFade(1, 0.5f);
            timeDelayAnimation = Time.time + 1.0f;
        }

        public void SetLootAmount(ChestsSystem.LootSprites loot, int amount)
        {
            this.amount = amount;
            targetLootSprite = loot.sprite;
            lootType = loot.type;
        }

        public bool IsWaitOpen()
        {
            return gameObject.activeSelf && isNeedOpen;
        }

        public void OpenLoot()
        {
            if (IsWaitOpen())
            {
                if (OnOpenLoot != null)
                    OnOpenLoot();
                animator.SetTrigger("Open");
                // The background stops catching taps once the slot is opened.
                backgroundImage.raycastTarget = false;
            }
        }

        public void OnCloseChest(bool isTween)
        {
            // Crediting happens first and for every slot, active or not; LetDrop then clears the
            // type, so a second close adds nothing.
            LetDrop();
            //Если активированный объект - плавно прячем. Если не сделал своё дело - пофиг
            if (gameObject.activeSelf)
            {
                if (changeAmount != null && changeAmount.IsActive())
                {
                    // Stopping the count-up tween can leave the text partway, but the full boosted
                    // amount was already credited above.
                    changeAmount.Kill();
                }
                if (isTween)
                {
                    lootGroup.DOFade(0, 1.5f).OnComplete(() => backgroundGroup.alpha = 0);
                }
                else
                {
                    lootGroup.alpha = 0;
                    backgroundGroup.alpha = 0;
                }
            }
        }

        public void RewardetBoostAmountDone()
        {
            if (gameObject.activeSelf)
            {
                rewardedBoostParticle.Play();
                int lastAmount = amount;
                // Example: amount 7 becomes 7 + ceil(3.5) = 11, counted up on screen over two
                // seconds; this must run before LetDrop reads amount.
                amount += Mathf.CeilToInt(amount / 2f);
                changeAmount = DOTween.To(() => { return lastAmount; }, SetVisualAmount, amount, 2f);
            }
        }

        public void ShowRewardetBoostAmount()
        {
            if (gameObject.activeSelf)
            {
                // Uses the same half-rounded-up formula, so the shown bonus matches what
                // RewardetBoostAmountDone adds.
                changeBonus = DOTween.To(() => { return 0; }, SetVisualBonusAmount, Mathf.CeilToInt(amount / 2f), 1.5f);
            }
        }

        public void HideRewardetBoostAmount()
        {
            if (gameObject.activeSelf)
            {
                if (changeBonus != null && changeBonus.IsActive())
                {
                    changeBonus.Kill();
                }
                bonusAmount.text = " ";
            }
        }

        private void SetVisualAmount(int amount)
        {
            lootAmount.text = amount.ToString();
        }
        private void SetVisualBonusAmount(int amount)
        {
            bonusAmount.text = " + " + amount;
        }

        /// <summary>
        /// Выронить тригер иконки(и придаки, если они есть). То ли начислнение(но после закрытия сундука) то ли пульт дистанционного управления
        /// </summary>
        public void LetDrop()
        {
            switch (lootType)
            {
                case LootType.Crystals:
                    // Uses Unity's bool check on the instance: with a live GameManager, crystals
                    // go through its FactoryManager, otherwise straight to the saved total.
                    if (GameManager.Instance)
                    {
                        GameManager.Instance.FactoryManager.AddCrystalAmount(amount);
                    }
                    else
                    {
                        SaveManager.SetTotalCrystals(SaveManager.GetTotalCrystals() + amount);
                    }
                    break;
                case LootType.Heals:
                    SaveManager.SetTotalHeals(SaveManager.GetTotalHeals() + amount);
                    break;
                case LootType.Grenades:
                    SaveManager.SetTotalBombshels(SaveManager.GetTotalBombshels() + amount);
                    break;
            }
            lootType = LootType.Empty;
        }

        public void RefreshState(Sprite defaultSprite)
        {
            if (gameObject.activeSelf)
            {
                lootIcon.sprite = defaultSprite;
                lootIcon.rectTransform.localScale = Vector3.one;
                lootIcon.rectTransform.rotation = Quaternion.identity;
                lootGroup.alpha = 0;
                backgroundGroup.alpha = 0;
                lootAmount.text = " ";
                bonusAmount.text = " ";
                gameObject.SetActive(false);
            }
        }

        IEnumerator ShowCoin(Transform chestTransform)
        {
            // The resting position is read after the frame ends, before the slot is moved onto the
            // chest.
            yield return new WaitForEndOfFrame();
            Vector3[] path = new Vector3[2];
            path[1] = countainerTran.position;
            // Example: chest at (0,0,0) and slot at (4,0,0) give a waypoint at (2,2,0), so the
            // linear path rises and then falls into place.
            path[0] = (chestTransform.position + path[1]) * 0.5f + Vector3.up * 2;

            // DOPath starts from the current position, so moving onto the chest first makes the
            // flight begin there.
            countainerTran.position = chestTransform.position;
            countainerTran.DOPath(path, 1.0f, PathType.Linear).OnComplete(() => animator.SetTrigger("WaitForOpen"));
        }
    }
}
