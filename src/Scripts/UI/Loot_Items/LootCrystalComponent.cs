/*
 * Crystal entry for the loot panel: it can always be used, applying it only returns success, and
 * its count is stored through SaveManager's crystal total.
 */
namespace Platformer.UI
{
    using Platformer;
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(LootInPanelConsumable))]
    public class LootCrystalComponent : MonoBehaviour, ILootComponent
    {
        public bool Apply()
        {
            return true;
        }

        public string GetLootName()
        {
            return "Crystal";
        }

        public bool IsCanNowUsed()
        {
            return true;
        }

        public bool IsNeedUseFirstItem()
        {
            return false;
        }

        public bool IsSelected()
        {
            return true;
        }

        public int LoadAmountPrefs()
        {
            return SaveManager.GetTotalCrystals();
        }

        public void OnPickUp(int amount)
        {
            // Each pickup is also reported to TableOfResults; any exception from that call is
            // swallowed so the pickup still completes.
            try
            {
                TableOfResults.Instance.AddCrystallPickUp(amount);
            }
            catch { }
        }

        public void SaveAmountPrefs(int currAmount)
        {
            SaveManager.SetTotalCrystals(currAmount);
        }

        public void SetObjectActive(bool isActive)
        {
            gameObject.SetActive(isActive);
        }
    }
}
