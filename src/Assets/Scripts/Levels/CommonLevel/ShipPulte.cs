/*
 * Plays a one-time cutscene the first time the player enters this trigger. Controls hide, and the
 * camera shows the final door opening. It then moves to the room target while the movable room
 * advances, and returns to the player. The waits add up to 7.5 s. At the end controls come back
 * and the ship's elevator logic is enabled.
 */
using System.Collections;
using UnityEngine;

namespace Platformer.LevelLogic
{
    public class ShipPulte : MonoBehaviour
    {
        public WaterPlanetMoovableDoor finalDoor;
        public WaterPlanetMoovableRoom movableRoom;
        public Transform cameraTargetRoom;
        public WaterPlanetMoovableRoom elevatorInShip;

        /// <summary>
        /// Cleared before the coroutine starts, so further trigger entries cannot start a second
        /// cutscene.
        /// </summary>
        private bool isWaitPlayer = true;

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (isWaitPlayer && collision.CompareTag("Player"))
            {
                isWaitPlayer = false;
                StartCoroutine(ShowAction());
            }
        }

        private IEnumerator ShowAction()
        {
            PlatformerUI.Instance.HideControllUI(true, 1f);

            var cameraPlatformer = Camera.main.GetComponent<CameraPlatformer>();
            cameraPlatformer.SetTarget(finalDoor.transform);
            yield return new WaitForSeconds(1f);
            finalDoor.OpenDoorInAnyCase();
            yield return new WaitForSeconds(1.5f);
            cameraPlatformer.SetTarget(cameraTargetRoom);
            yield return new WaitForSeconds(1.5f);
            movableRoom.MoveToNextPosition(true);
            yield return new WaitForSeconds(1.5f);

            cameraPlatformer.SetTargetPlayer();
            yield return new WaitForSeconds(2f);
            PlatformerUI.Instance.HideControllUI(false, 1f);

            // The elevator only becomes active after controls are restored, so it cannot move
            // during the cutscene.
            elevatorInShip.SetEnabledLogic(true);
        }
    }
}
