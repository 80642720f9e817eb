/*
 * Heal entry for the loot panel. Apply restores a percentage of the current player's health and
 * starts a 2 s PanelCooldown; during the cooldown, further Apply calls return false, so no item is
 * consumed.
 */
using UnityEngine;

namespace Platformer.UI
{
    [RequireComponent(typeof(LootInPanelConsumable))]
    [RequireComponent(typeof(PanelCooldown))]
    public class LootHealComponent : MonoBehaviour, ILootComponent
    {
        /// <summary>
        /// Passed unchanged to RestoreHealthPercent, which defines its scale.
        /// </summary>
        public float healPercent;

        private PanelCooldown panelCooldown;

        private void Awake()
        {
            panelCooldown = GetComponent<PanelCooldown>();
        }

        public bool Apply()
        {
            if (panelCooldown.IsCooldownNow) return false;
            panelCooldown.StartCooldown(2);
            PlayerController.CurrentPlayer.statsPlayer.RestoreHealthPercent(healPercent);
            return true;
        }

        public string GetLootName()
        {
            return "Heal";
        }

        public bool IsCanNowUsed()
        {
            return !PlayerController.CurrentPlayer.statsPlayer.IsMaximumHealth();
        }

        public bool IsNeedUseFirstItem()
        {
            // When a heal is picked up with none held, LootInPanelConsumable uses it at once if
            // health is under half.
            return PlayerController.CurrentPlayer.statsPlayer.CurrentHealthPercent() < 0.5f;
        }

        public bool IsSelected()
        {
            return true;
        }

        public int LoadAmountPrefs()
        {
            return SaveManager.GetTotalHeals();
        }

        public void OnPickUp(int amount)
        {
        }

        public void SaveAmountPrefs(int currAmount)
        {
            SaveManager.SetTotalHeals(currAmount);
        }

        public void SetObjectActive(bool isActive)
        {
            gameObject.SetActive(isActive);
        }
    }
}
