/*
 * One top panel shared by several views: spaceship level, bonus shop, settings, crystal shop, ship
 * upgrades and satellite crystals. Each Show method is throttled to one accepted call per second
 * and starts OpenPanelTween with a callback that fills in its view. From closed, the panel scales
 * up and the backdrop fades in; with a view already open, the content fades out, swaps and fades
 * back in. lastPanelTipe names the shown view only after its tween ends, returns to Closed when a
 * view is hidden, and is what the open coroutine waits on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using Stores;
using FenveFen;
using Platformer;
using System;

namespace SpaceMap
{
    public class TopMidPanel : MonoBehaviour
    {
        /// <summary>
        /// Backdrop behind the panel. It fades in on open, and its raycast blocking is off during a
        /// view swap.
        /// </summary>
        public TouchPanelEvent panelDisabler;
        public CanvasGroup countainerGroup;

        [Header("Spaceship")]
        public GameObject spaceshipLevelCountainer;
        public Text fillAmountSpaceship;
        public Slider fillAmountShipSlider;

        [Header("Shop")]
        public GameObject shopBonusesCountainer;
        public Text priceText;
        public ShopElement[] itemsShop;
        public Text crystalTotalShopText;
        int currPrice;
        public Button acceptButton;

        [Header("Settings")]
        public GameObject settingsPanel;

        [Header("Crystals Shop")]
        public GameObject crystalsShopCountainer;

        [Header("Spaceship Upgrades")]
        [SerializeField] SpaceshipUpgradePanel spaceshipUpgradePanel;
        [SerializeField] SatelateCrystalsUI satelateCrystalsUI;

        [Serializable]
        public class ShopElement
        {
            public Text currAmountText;
            public int price;
            public Button decreaceButton;


            int minAmount;
            int currAmount;
            string keyPref ;

            /// <summary>
            /// Only "Heals" and "Bomb" read a saved amount. Any other key leaves the minimum at
            /// zero, and Accept then saves nothing.
            /// </summary>
            public void Init(string keyPref)
            {
                this.keyPref = keyPref;

                if (keyPref == "Heals")
                {
                    minAmount = SaveManager.GetTotalHeals();
                }
                else if (keyPref == "Bomb")
                {
                    minAmount = SaveManager.GetTotalBombshels();
                }

                decreaceButton.interactable = false;
                currAmount = minAmount;
                currAmountText.text = currAmount.ToString();
            }


            /// <summary>
            /// Returns the price for the caller's running total. With 3 saved heals at price 50,
            /// two presses give 5 and add 100.
            /// </summary>
            public int Increace()
            {
                currAmount++;
                currAmountText.text = currAmount.ToString();
                decreaceButton.interactable = true;
                return price;
            }


            /// <summary>
            /// Returns -price when a unit is removed and 0 at the minimum, so only added units come
            /// off the total. Going from 5 heals back to 4 subtracts 50.
            /// </summary>
            public int Decrease()
            {
                int diff = 0;

                if (currAmount > minAmount)
                {
                    currAmount--;
                    currAmountText.text = currAmount.ToString();
                    diff = -price;
                }

                if(currAmount == minAmount)
                    decreaceButton.interactable = false;

                return diff;
            }


            /// <summary>
            /// Saves the final count, not the number added.
            /// </summary>
            public void Accept()
            {

                if (keyPref == "Heals")
                {
                    SaveManager.SetTotalHeals(currAmount);
                }
                else if (keyPref == "Bomb")
                {
                    SaveManager.SetTotalBombshels(currAmount);
                }

            }
        }


        enum PanelType
        {
            Closed,
            CrystalShop,
            Settings,
            SpaceshipUpgrade,
            SatelateGrab,
            SpaceshipLevel,
            ShopBonuses
        }

        /// <summary>
        /// True while the panel is shown or opening. Show methods use it to stop a pending open
        /// coroutine before starting another.
        /// </summary>
        bool IsEnable;
        IPanelInfoHandler currentInfo;
        PanelType lastPanelTipe = PanelType.Closed;

        float timeNextControlAction ;


        public void Show(IPanelInfoHandler panelInfo)
        {
            if( !IsPossibleAction())
                return;

            currentInfo = panelInfo;
            // Satellites open the crystal view and spaceships the level view; other object types
            // keep Closed.
            PanelType currTyp = PanelType.Closed;
            switch (panelInfo.GetObjectType())
            {
                case ObjectType.Satelite:
                    currTyp = PanelType.SatelateGrab;
                    break;

                case ObjectType.Spaceship:
                    currTyp = PanelType.SpaceshipLevel;
                    break;
            }

            if (IsEnable) StopAllCoroutines();
            StartCoroutine(OpenPanelTween(DelayOpenContainer, currTyp));
        }


        public void ShowShopBonuses()
        {
            if (!IsPossibleAction()) return;

            if (IsEnable) StopAllCoroutines();
            gameObject.SetActive(true);
            StartCoroutine(OpenPanelTween(DelayShowShop, PanelType.ShopBonuses));

        }


        public void ShowSettings()
        {
            if (!IsPossibleAction()) return;

            if (IsEnable) StopAllCoroutines();
            gameObject.SetActive(true);
            StartCoroutine(OpenPanelTween(DelayShowSettings, PanelType.Settings));
        }


        public void ShowCrystalShop()
        {
            if (!IsPossibleAction()) return;

            if (IsEnable) StopAllCoroutines();
            gameObject.SetActive(true);
            StartCoroutine(OpenPanelTween(DelayShowCrystalShop, PanelType.CrystalShop));

        }


        public void ShowSpaceShipUpgrade()
        {
            if (!IsPossibleAction()) return;

            gameObject.SetActive(true);
            if (IsEnable) StopAllCoroutines();
            StartCoroutine(OpenPanelTween(spaceshipUpgradePanel.ShowPanel, PanelType.SpaceshipUpgrade));
        }


        /// <summary>
        /// Hides the open view and shrinks the panel to 0.01 over one second. Tweens are killed and
        /// the content alpha reset to 1 first, so a hide during a swap leaves the group visible for
        /// the next open. PanelIsOpen is cleared at once and again when the shrink ends.
        /// </summary>
        public void HidePanel()
        {
            if (IsEnable)
            {
                StopAllCoroutines();
                transform.DOKill();
                countainerGroup.DOKill();
                countainerGroup.alpha = 1;
                transform.DOScale(0.01f, 1f).OnComplete(() => { GUIManager.Instance.PanelIsOpen = false; });

                HideLastCountainer();

                IsEnable = false;
                CancelInvoke("CrystallAmound");
            }

            GUIManager.Instance.PanelIsOpen = false;
            lastPanelTipe = PanelType.Closed;
        }


        /// <summary>
        /// Runs once despite the loop. It first waits until the requested view differs from the
        /// shown one, so asking for the view already shown does not reopen it. From closed, it
        /// clears the containers, scales up from zero with an overshoot, fades the backdrop to 0.6,
        /// and plays the open sound and vibration. Otherwise it fades the content out over 0.25 s,
        /// swaps the view and fades it back in over 0.25 s. lastPanelTipe is set in the last
        /// OnComplete.
        /// </summary>
        IEnumerator OpenPanelTween(Action callback, PanelType currTyp)
        {
            while (true)
            {
                yield return new WaitUntil(() => currTyp != lastPanelTipe);

                transform.DOKill();
                if (lastPanelTipe == PanelType.Closed)
                {
                    // With lastPanelTipe Closed this takes the default branch, which deactivates
                    // every container except the satellite view.
                    HideLastCountainer();

                    IsEnable = true;
                    GUIManager.Instance.PanelIsOpen = true;
                    transform.localScale = Vector3.zero;
                    panelDisabler.DOKill();
                    panelDisabler.DisableButton();
                    panelDisabler.group.blocksRaycasts = true;
                    panelDisabler.group.DOFade(0.6f, 0.5f);                  
                    callback();
                    transform.DOScale(1, 0.3f).SetEase(Ease.OutBack).OnComplete(()=>{ lastPanelTipe = currTyp; });

                    PlaySoundFrameOpen();
                }
                else
                {
                    IsEnable = true;
                    // Backdrop clicks stay blocked through the swap and are restored when the
                    // fade-in ends.
                    panelDisabler.group.blocksRaycasts = false;
                    countainerGroup.DOKill();
                    countainerGroup.DOFade(0, 0.25f).OnComplete(() =>
                    {
                        HideLastCountainer();
                        callback();
                        countainerGroup.DOFade(1, 0.25f).OnComplete(() => { lastPanelTipe = currTyp; panelDisabler.group.blocksRaycasts = true; });
                    });                    
                }
                yield break;
            }
        }

        /// <summary>
        /// For the satellite view it also resets the shown object's indicator colours. Every other
        /// type, Closed included, deactivates all the other containers. lastPanelTipe is always
        /// left Closed.
        /// </summary>
        void HideLastCountainer()
        {
            switch (lastPanelTipe)
            {
                case PanelType.SatelateGrab:
                    satelateCrystalsUI.HidePanel();
                    currentInfo.GetIndicators().SetDefault();
                    break;

                default:
                    crystalsShopCountainer.SetActive(false);
                    settingsPanel.SetActive(false);
                    shopBonusesCountainer.SetActive(false);
                    spaceshipLevelCountainer.SetActive(false);
                    spaceshipUpgradePanel.HidePanel();
                    break;
            }

            lastPanelTipe = PanelType.Closed;
        }

        /// <summary>
        /// One action per second. A call at 10.2 s passes and moves the next allowed time to 11.2
        /// s; a call at 10.8 s is refused and does not move it.
        /// </summary>
        bool IsPossibleAction()
        {
            if (timeNextControlAction < Time.time)
            {
                timeNextControlAction = Time.time + 1;
                return true;
            }

            return false;
        }


        void PlaySoundFrameOpen()
        {
            AudioController.PlaySound("SpaceMap_WidowOpen", AudioController.StreamGroup.FX, 1f, false, 1f);
            Vibration.Vibrate(15);
        }


        void DelayOpenContainer()
        { 
            switch (currentInfo.GetObjectType())
            {
                case ObjectType.Satelite:
                    satelateCrystalsUI.OpenCountainer(currentInfo);
                    SetConqueredColor();
                    break;
                case ObjectType.Spaceship:
                    spaceshipLevelCountainer.SetActive(true);
                    // Capped at 1: 150 of 200 crystals gives 0.75 and "150/200", while 250 gives 1
                    // and "250/200".
                    fillAmountShipSlider.value = Mathf.Min((float)FactoryManager.totalCrystals / GameManager.Instance.CurrentCrystalsToNext(), 1);
                    fillAmountSpaceship.text = FactoryManager.totalCrystals + "/" + GameManager.Instance.CurrentCrystalsToNext();
                    break;
            }
        }

        /// <summary>
        /// Resets the running price. itemsShop needs at least two rows: heals at index 0 and bombs
        /// at 1.
        /// </summary>
        void DelayShowShop()
        {
            shopBonusesCountainer.SetActive(true);

            acceptButton.interactable = false;
            currPrice = 0;
            priceText.text = "0";
            crystalTotalShopText.text = FactoryManager.totalCrystals.ToString();

            itemsShop[0].Init("Heals");
            itemsShop[1].Init("Bomb");
        }

        void DelayShowSettings()
        {
            settingsPanel.SetActive(true);
        }

        void DelayShowCrystalShop()
        {
            crystalsShopCountainer.SetActive(true);
        }
     

        void SetConqueredColor()
        {
        }

        public void OpenNewLevel()
        {
            // A negative remainder means the total is below the cost of the next planet, so a
            // sound plays and the crystal shop opens.
            int remaining = FactoryManager.totalCrystals - GameManager.Instance.CurrentCrystalsToNext();
            if (remaining < 0)
            {
                AudioController.PlaySound("cf-4", AudioController.StreamGroup.FX, 1f, false, 1f);
                GUIManager.Instance.OpenCrystalsShop();
            }

           else
            {
                GameManager.Instance.MapManager.BuyTransferToNextPlanet();
                HidePanel();
            }
        } 


        /// <summary>
        /// itemId indexes itemsShop. The remainder shown can go negative, because funds are checked
        /// only on accept.
        /// </summary>
        public void IncreaseAmountItem(int itemId)
        {
           currPrice += itemsShop[itemId].Increace();

            priceText.text = currPrice.ToString();
            int crystal = FactoryManager.totalCrystals - currPrice;
            crystalTotalShopText.text = crystal.ToString();
            if (currPrice == 0)
                acceptButton.interactable = false;
            else acceptButton.interactable = true;
        }

        public void DecreaseAmountItem(int itemId)
        {
            currPrice += itemsShop[itemId].Decrease();

            priceText.text = currPrice.ToString();
            int crystal = FactoryManager.totalCrystals - currPrice;
            crystalTotalShopText.text = crystal.ToString();
            if (currPrice == 0)
                acceptButton.interactable = false;
            else acceptButton.interactable = true;
        }


        /// <summary>
        /// With too few crystals it opens the crystal shop and saves nothing. Otherwise every row
        /// saves its count, the cost is deducted once and the panel hides.
        /// </summary>
        public void AcceptBuyInShop()
        {
            int crystal = FactoryManager.totalCrystals - currPrice;
            if (crystal < 0)
            {
                GUIManager.Instance.OpenCrystalsShop();
                return;
            }

            foreach(ShopElement item in itemsShop)
            {
                item.Accept();
            }

            GameManager.Instance.FactoryManager.AddCrystalAmount(-currPrice);
            HidePanel();

        }


        public void BuyCrystalPack(int amount)
        {
            // Only pack sizes 100, 500 and 1000 register the handler.
            switch (amount)
            {
                case 100:
                case 500:
                case 1000:
                    break;
                default:
                    return;
            }

            // Removing before adding keeps a single subscription across repeated calls.
            BillingManager.OnPurchaseSucceded -= PurchasePack;
            BillingManager.OnPurchaseSucceded += PurchasePack;
        }

        void PurchasePack(BillingManager.Products packID,bool isSucceded)
        {
            try
            {
                // The handler removes itself, so one registration handles one purchase result.
                BillingManager.OnPurchaseSucceded -= PurchasePack;
            }
            catch
            {
                Debug.LogError("Catch return: BillingManager PurchasePack");
            }

            if (!isSucceded)
                return;


            // Each product adds its own crystal count; any other product adds nothing.
            switch (packID)
            {
                case BillingManager.Products.CrystalPack100:
                    GameManager.Instance.FactoryManager.AddCrystalAmount(100);
                    break;
                case BillingManager.Products.CrystalPack500:
                    GameManager.Instance.FactoryManager.AddCrystalAmount(500);
                    break;
                case BillingManager.Products.CrystalPack1000:
                    GameManager.Instance.FactoryManager.AddCrystalAmount(1000);
                    break;
            }
        }
    }
}
