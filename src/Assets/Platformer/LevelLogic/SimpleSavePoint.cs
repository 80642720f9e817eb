/*
 * Minimal IPlayerSpawnHandler: the price and the save flag are public fields, it always reports
 * itself as a default spawn, and both spawn callbacks do nothing.
 */
using UnityEngine;

namespace Platformer.LevelLogic
{
    public class SimpleSavePoint : MonoBehaviour, IPlayerSpawnHandler
    {
        public int crystalPrice = 30;
        public bool isSaveHere = true;

        public int CrystalPrice
        {
            get
            {
                return crystalPrice;
            }
        }
        public bool IsSaveHere
        {
            get
            {
                return isSaveHere;
            }
        }

        public bool IsSpawnDefault
        {
            get
            {
                return true;
            }
        }

        public void ThePlayerStartedHere()
        {
        }

        public void ThePlayerWasAlreadyHere()
        {
        }
    }
}
