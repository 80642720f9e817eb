/*
 * Upgrade panel for the ship's weapon and rockets, each at a level from 0 to 4. ShowPanel loads
 * both levels from SaveManager and draws them. An upgrade either charges the current level's price
 * against FactoryManager's total, saves the new level and redraws that line, or opens the crystal
 * shop when funds are short. An achievement is reported when both levels reach 4.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SpaceMap
{
    public class SpaceshipUpgradePanel : MonoBehaviour
    {
        [SerializeField] FactoryManager factoryManager;
        [SerializeField] Button weaponUpgradeButton;
        [SerializeField] Button rocketUpgradeButton;
        [SerializeField] Transform parentBulletsUpgrade;
        [SerializeField] Transform parentRocketsUpgrade;
        [SerializeField] Text priceUpgradeBullets;
        [SerializeField] Text priceUpgradeRockets;
        /// <summary>
        /// Indexed by the current level, so each array needs entries for levels 0 to 3. At level 4
        /// no price is read.
        /// </summary>
        [SerializeField] int[] priceByLevelRockets;
        [SerializeField] int[] priceByLevelAttack;

        int currLevelWeapon;
        int currLevelRockets;


        public void ShowPanel()
        {
            gameObject.SetActive(true);
            currLevelWeapon = SaveManager.GetCurrShipFireGrade();
            currLevelRockets = SaveManager.GetCurrShipRocketsGrade();
            UpdateValues();
        }

        public void HidePanel()
        {
            gameObject.SetActive(false);
        }


        public void UpgradeWeapon()
        {
            // Exact funds suffice. With 120 crystals and a price of 100, 20 are left and the
            // upgrade happens; with 90, the result is -10 and the crystal shop opens.
            int crystalsLeft = FactoryManager.totalCrystals - priceByLevelAttack[currLevelWeapon];
            if (crystalsLeft > -1)
            {
                currLevelWeapon++;
                SaveManager.SetCurrShipFireGrade(currLevelWeapon);
                factoryManager.SetCrystalAmount(crystalsLeft);
                UpdateWeaponValues();
            }
            else
            {
                GUIManager.Instance.OpenCrystalsShop();
            }
        }


        public void UpgradeRockets()
        {
            int crystalsLeft = FactoryManager.totalCrystals - priceByLevelRockets[currLevelRockets];
            if (crystalsLeft > -1)
            {
                currLevelRockets++;
                SaveManager.SetCurrShipRocketsGrade(currLevelRockets);
                factoryManager.SetCrystalAmount(crystalsLeft);
                UpdateRocketValues();
            }
            else
            {
                GUIManager.Instance.OpenCrystalsShop();
            }
        }

        void UpdateValues()
        {
            UpdateWeaponValues();
            UpdateRocketValues();
        }

        void UpdateWeaponValues()
        {            
            ShowLevelUpgrade(currLevelWeapon, parentBulletsUpgrade);
            ShowPriceByLevel(currLevelWeapon, priceUpgradeBullets, priceByLevelAttack);
            // Level 4 is the cap, so the button is hidden there.
            weaponUpgradeButton.gameObject.SetActive(currLevelWeapon < 4);
            CheckAchivment();
        }

        void UpdateRocketValues()
        {
            ShowLevelUpgrade(currLevelRockets, parentRocketsUpgrade);
            ShowPriceByLevel(currLevelRockets, priceUpgradeRockets, priceByLevelRockets);
            rocketUpgradeButton.gameObject.SetActive(currLevelRockets < 4);

            CheckAchivment();
        }

        /// <summary>
        /// Runs on every redraw, so the report is sent again each time while both levels are 4 and
        /// the authentication check passes. The callback result is ignored.
        /// </summary>
        void CheckAchivment()
        {
            if (currLevelWeapon == 4 &&
                currLevelRockets == 4 &&
                GooglePlayGamesManager.IsAuthed())
            {
                Social.ReportProgress("ACHIEVEMENT_ID", 100d, success => { });
            }
        }

        void ShowPriceByLevel(int level, Text priceField, int[] prices)
        {
            if (level < 4)
            {
                priceField.text = prices[level].ToString();
            }
            else
            {
                // At the top level the price label is hidden, so the price table is not indexed
                // past level 3.
                priceField.gameObject.SetActive(false);
            }
        }


        /// <summary>
        /// Shows or hides the first five children of parent as level marks. Level 0, and any value
        /// outside 1 to 4, shows only the middle mark. Level 3 shows the four outer marks with the
        /// middle one off, and level 4 shows all five. The parent needs at least five children.
        /// </summary>
        void ShowLevelUpgrade(int level, Transform parent)
        {
            bool[] levelMarks;
            switch (level)
            {
                default:
                    levelMarks = new bool[] { false, false, true,false,false };
                    break;
                case 1:
                    levelMarks = new bool[] { false, true, false, true, false };
                    break;
                case 2:
                    levelMarks = new bool[] { false, true, true, true, false };
                    break;
                case 3:
                    levelMarks = new bool[] { true, true, false, true,true };
                    break;
                case 4:
                    levelMarks = new bool[] { true, true, true, true, true };
                    break;

            }


            for (int i = 0; i < 5; i++)
            {
                parent.GetChild(i).gameObject.SetActive(levelMarks[i]);
            }
        }


    }
}
