/*
 * A save point in the jungle boss level. When the player has already been here, it also moves the
 * middle pillar to position 2.
 */
namespace Platformer.LevelLogic
{
    using UnityEngine;

    public class SpawnPointInJungleBoss : SavePointPlayer
    {
        [SerializeField]
        MoveToPointThis middlePillone;

        public override void ThePlayerWasAlreadyHere()
        {
            base.ThePlayerWasAlreadyHere();
            middlePillone.SetCurrPosition(2);
        }
    }
}
