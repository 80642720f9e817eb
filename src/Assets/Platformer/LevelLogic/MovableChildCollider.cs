/*
 * Lets a collider answer IMovableHandler queries by forwarding both calls to another component.
 * That component must implement IMovableHandler, or the cast throws.
 */
using UnityEngine;

namespace Platformer.LevelLogic
{
    public class MovableChildCollider : MonoBehaviour, IMovableHandler
    {
        public MonoBehaviour movableHandler;

        #region IMovableHandler

        public float GetSpeed()
        {
            return ((IMovableHandler) movableHandler).GetSpeed();
        }

        public float GetSpeedIncrease()
        {
            return ((IMovableHandler) movableHandler).GetSpeedIncrease();
        }

        #endregion
    }
}
