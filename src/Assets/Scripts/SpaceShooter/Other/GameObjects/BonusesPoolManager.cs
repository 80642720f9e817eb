/*
 * Collects the pooled bonuses among this object's direct children and activates them on request.
 * ActivateRandomBonus picks a random inactive non-crystal bonus, and SpawnCrystalBonus activates
 * the first inactive crystal with center movement. Each BonusHandler child reads the public
 * ShieldController in its Awake.
 */
using System.Collections.Generic;
using Platformer;
using UnityEngine;
namespace SpaceShooter{
    public class BonusesPoolManager : MonoBehaviour{
        
        public ShieldController ShieldController;

        private List<IElementInPool> bonusesList = new List<IElementInPool>();

        void Start(){
            for (int i = 0; i < transform.childCount; i++) {
                var bonus = transform.GetChild(i).GetComponent<IElementInPool>();
                if (bonus != null) {
                    bonusesList.Add(bonus);
                }
            }
        }

        public void ActivateRandomBonus(Vector3 bonusActivatePoint){
            if (bonusesList.Count > 0) {
                var freeIndices = new List<int>();
                bonusActivatePoint.z = -2;
                for (int i = 0; i < bonusesList.Count; i++) {
                    // Example: with four bonuses where index 1 is alive and index 3 is a crystal,
                    // freeIndices is {0, 2}. BonusHandler's distinctive is its Type name, so it
                    // never counts as a crystal.
                    if (bonusesList[i].IsNowAlive() || bonusesList[i].GetDistinctive() == Enums.FlyBonusType.Crystals.ToString()) continue;
                    freeIndices.Add(i);
                }
                if (freeIndices.Count == 0) return;
                // The int overload of Random.Range excludes its upper bound, so every free index
                // is a valid pick.
                var rand = freeIndices[Random.Range(0, freeIndices.Count)];
                bonusesList[rand].Activate(bonusActivatePoint);
            }
        }
        
        public void SpawnCrystalBonus(Vector3 position)
        {
            foreach (var bonus in bonusesList)
            {
                if (bonus.IsNowAlive() || bonus.GetDistinctive() != Enums.FlyBonusType.Crystals.ToString()) continue;
                bonus.SetSpecificParams(Enums.SpaceCrystalBehaviourType.CENTER_MOVEMENT);
                bonus.Activate(position);
                break;
            }
        }
    }
}
