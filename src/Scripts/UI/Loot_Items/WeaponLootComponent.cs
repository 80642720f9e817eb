/*
 * One weapon entry in the PanelListControll list. It is shown when SaveManager reports the weapon
 * unlocked, and it counts as selected when it is the equipped weapon. Clicking it equips the
 * weapon and toggles the list. The item-count members of ILootComponent do nothing or return fixed
 * values.
 */
using UnityEngine;
using UnityEngine.UI;
using Platformer.Attack;

namespace Platformer.UI
{
    public class WeaponLootComponent : MonoBehaviour, ILootComponent
    {
        public Image weaponImage;
        [SerializeField]
        private AttackType weaponType;

        private PanelListControll panelListControll;

        private void Start()
        {
            Button panelButton = GetComponent<Button>();
            panelButton.onClick.AddListener(OnClick);
            // The list controller must be on the direct parent.
            panelListControll = transform.parent.GetComponent<PanelListControll>();
        }

        public string GetLootName()
        {
            // The name is the prefix plus the enum member's name, which GetElementByName can
            // match.
            return "Weapon_" + weaponType;
        }

        public bool Apply()
        {
            return true;
        }

        public bool IsCanNowUsed()
        {
            try
            {
                return SaveManager.IsUnlockWeapon(weaponType);
            }
            catch
            {
                Debug.LogWarning("Catch return: IsCanNowUsed() " + gameObject.name);
                return false;
            }
        }

        public void SetObjectActive(bool isActive)
        {
            gameObject.SetActive(isActive);
        }

        public bool IsSelected()
        {
            // Any exception from SaveManager is treated as not selected.
            try
            {
                if (weaponType == SaveManager.GetCurrWeaponID())
                {
                    // Side effect: the equipped weapon moves to the first sibling slot, the first
                    // cell of the grid.
                    MoveToFirstPosition();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch { }

            return false;
        }

        public void MoveToFirstPosition()
        {
            transform.SetSiblingIndex(0);
        }

        private void OnClick()
        {
            SaveManager.EquipWeapon(weaponType);
            panelListControll.ToggleList();
        }

        #region Interface
        public void OnPickUp(int amount)
        {
        }

        public bool IsNeedUseFirstItem()
        {
            return false;
        }

        public int LoadAmountPrefs()
        {
            return 0;
        }

        public void SaveAmountPrefs(int currAmount)
        {
        }
        #endregion
    }
}
