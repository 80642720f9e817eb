/*
 * Movement joystick that, while pressed, sends the stick's horizontal direction to the player
 * controller on each logic update and stops player movement on release.
 */
using UnityEngine;
using UnityEngine.UI;
using Platformer.Stats;

namespace Platformer.UI
{
    public class MovementJoystick : SimpleJoystick, IRequiredUpdateHandler, IUpdateLogicHandler
    {
        public MovementJoystick()
        {
        }   

        private void Awake ()
    	{
            movementRange = 50f;
            base.Awake();
    	}

        public override void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            IsActive = false;

            // Any exception from StopMovement is swallowed, so a release never throws out of the
            // pointer handler.
            try
            {
                playerController.StopMovement();
            }
            catch
            { }
        }

        public bool IsRequiredUpdate()
        {
            // activeSelf stays true under an inactive parent, so updates are still requested then.
            return gameObject.activeSelf;
        }

        public void UpdateLogic()
        {
            // Only the x component is used; vertical stick movement is ignored.
            if (IsActive) playerController.Movement(directionValue.x);
        }
    }
}
