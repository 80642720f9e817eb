/*
 * Spawns consumable loot in the world from a pool of reusable instances, and routes picked-up loot
 * either to the weapon panel and save data or to the matching consumable panel entry. A drop
 * starts at DropRandom or DropItem: a type is chosen, its chance is scaled by a multiplier and
 * rolled against Random.value, and on success GetInactiveElementInstance reuses a dead pooled
 * instance of that type or instantiates its prefab. One pool list is shared by every drop type and
 * is emptied on scene switch. Overloads without a parent fall back to the container made in Start.
 */
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Platformer
{
    [DisallowMultipleComponent]
    public class LootController : MonoBehaviour, IOnSwitchScene
    {
        /// <summary>
        /// Weapon is handled apart from the other types: DropItem never spawns it, and picking it
        /// up goes through the weapon panel instead of a consumable entry.
        /// </summary>
        public enum DropType
        {
            Crystal = 0,
            Heal = 1,
            Bombshell = 2,
            Weapon = 3
        }

        [System.Serializable]
        public class DropInGame
        {
            public DropType type;
            public GameObject prefab;
            /// <summary>
            /// Multiplied by the caller's multiplier and compared with Random.value: chance 0.2
            /// with multiplier 2 gives 0.4, so about 40% of calls spawn; a product above 1 always
            /// spawns and one of 0 or less never does.
            /// </summary>
            public float chance;
            public Platformer.UI.LootInPanelConsumable lootInPanel;
        }

        [System.Serializable]
        public class DropHandler
        {
            public Transform dropParent;
            public float chanceMultiplier = 1;
        }

        [SerializeField]
        private Platformer.UI.PanelListControll weaponsPanel;

        [SerializeField]
        private DropInGame[] lootInGame;

        /// <summary>
        /// Holds every instance ever created, of all types; Clear only forgets the references and
        /// does not destroy the objects.
        /// </summary>
        private List<IElementInPool> lootInWorldInstances = new List<IElementInPool>();
        private Transform parentForLootInWorld;

        private void Start()
        {
            // Until Start runs this is null, so the parentless overloads instantiate without a
            // parent.
            parentForLootInWorld = new GameObject("Drop in world").transform;
        }

        public void PickUpLoot(DropType type, int value)
        {
            if(type == DropType.Weapon)
            {
                weaponsPanel.PlayPickUpSound();
                // The weapon is unlocked and equipped before the panel refresh so the list shows
                // the new state.
                SaveManager.UnlockWeapon((AttackType)value);
                SaveManager.EquipWeapon((AttackType)value);
                weaponsPanel.UpdateListElems();
            }
            else
            {
                // Needs an entry of this type in lootInGame, since GetDropByType returns null when
                // none matches.
                GetDropByType(type).lootInPanel.PickUp(value);
            }
        }

        public void DropRandom(DropHandler handler, Vector2 dropPosition)
        {
            // Unity's object truthiness makes an unassigned or destroyed dropParent fall back to
            // the shared container.
            DropRandom(dropPosition, handler.dropParent ? handler.dropParent : parentForLootInWorld, handler.chanceMultiplier);
        }

        public void DropRandom(Vector3 spawnPosition, float chanceMultiplier = 1)
        {
            DropRandom(spawnPosition, parentForLootInWorld, chanceMultiplier);
        }

        public void DropRandom(Vector3 spawnPosition, Transform parent, float chanceMultiplier = 1)
        {
            // Picks uniformly among entries, so lootInGame must be non-empty, a duplicated type
            // gets more weight, and picking a Weapon entry yields no drop for that call.
            DropItem(lootInGame[UnityEngine.Random.Range(0, lootInGame.Length)].type, spawnPosition, parent, chanceMultiplier);
        }
        
        public void DropItem(DropType type, Vector3 spawnPosition, float chanceMultiplier = 1)
        {
            DropItem(type, spawnPosition, parentForLootInWorld, chanceMultiplier);
        }

        public void DropItem(DropType type, Vector3 spawnPosition, Transform parent, float chanceMultiplier = 1)
        {
            if (type == DropType.Weapon) return;

            DropInGame drop = GetDropByType(type);
            // The multiplier now holds the final probability for the roll below.
            chanceMultiplier *= drop.chance;

            if (chanceMultiplier > UnityEngine.Random.value)
            {
                IElementInPool element = GetInactiveElementInstance(drop, parent);
                element.Activate(spawnPosition, false);
            }
        }

        public void OnSwitchScene()
        {
            // Only forgets pooled references; later drops start filling a new pool.
            lootInWorldInstances.Clear();
        }

        public void LoadDropFromPrefs()
        {
            foreach (DropInGame drop in lootInGame)
            {
                drop.lootInPanel.LoadAmountFromPrefs();
            }
        }

        public void SaveConsumableAmount()
        {
            foreach (DropInGame drop in lootInGame)
            {
                drop.lootInPanel.SaveCurrentValue();
            }

            // Each panel writes its value first, then a single Save flushes PlayerPrefs to disk.
            PlayerPrefs.Save();
        }

        public void OpenSelectWeaponsMenu()
        {
            weaponsPanel.TryOpenList();
        }

        public void HideSelectWeaponMenu()
        {
            weaponsPanel.TryHideList();
        }

        public DropInGame GetDropByType(DropType type)
        {
            for (int i = 0; i < lootInGame.Length; i++)
            {
                if (lootInGame[i].type == type) return lootInGame[i];
            }
            return null;
        }

        public Platformer.UI.WeaponLootComponent GetWeaponInPanelById(int weaponId)
        {
            // Looks the element up by name, e.g. id 3 gives "Weapon_3"; the explicit cast throws
            // if the found element is another type.
            return (Platformer.UI.WeaponLootComponent)weaponsPanel.GetElementByName("Weapon_" + weaponId);
        }

        #region System Methods

        private IElementInPool GetInactiveElementInstance(DropInGame dropInGame, Transform parent)
        {
            // With an empty pool there is nothing to scan, so a new instance is created at once.
            if (lootInWorldInstances.Count == 0)
            {
                return InstantiateNewElement(dropInGame, parent);
            }

            // Pooled elements are matched by comparing their distinctive string with the drop
            // type's enum name.
            string distinctive = dropInGame.type.ToString();

            for (int i = 0; i < lootInWorldInstances.Count; i++)
            {
                if (lootInWorldInstances[i].IsNowAlive() == false && distinctive == lootInWorldInstances[i].GetDistinctive())
                {
                    // A reused instance is moved under the parent asked for in this call, which
                    // may differ from its last one.
                    lootInWorldInstances[i].GetInstance().transform.parent = parent;
                    return lootInWorldInstances[i];
                }
            }

            return InstantiateNewElement(dropInGame, parent);
        }

        private IElementInPool InstantiateNewElement(DropInGame dropInGame, Transform parent)
        {
            GameObject newLoot = Instantiate(dropInGame.prefab, parent);
            // The prefab must carry an IElementInPool component; it is added to the pool before
            // being returned so later drops can reuse it.
            IElementInPool component = newLoot.GetComponent<IElementInPool>();
            lootInWorldInstances.Add(component);

            return component;
        }

        #endregion
    }
}
