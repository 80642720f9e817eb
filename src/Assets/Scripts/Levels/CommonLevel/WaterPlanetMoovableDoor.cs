/*
 * Vertical sliding door moved with DOTween. Its starting local y is the closed height, and opening
 * raises it by openShiftY. Open and close requests act only when the state actually changes; each
 * move kills any running tween first and plays the optional sound.
 */
using DG.Tweening;
using UnityEngine;

namespace Platformer.LevelLogic
{
    public class WaterPlanetMoovableDoor : MonoBehaviour
    {
        [SerializeField] private float openShiftY = 4f;
        [SerializeField] private float moveDuration = 1f;
        [SerializeField] private bool isOpenOnStart = false;
        [SerializeField] private AudioClip doorSound = null;

        private float closedPositionY;
        private bool isOpen;

        private void Awake()
        {
            // Captured before the open-on-start shift, so the closed height is always the placed
            // position; for example, y 2 with shift 4 opens to 6.
            closedPositionY = transform.localPosition.y;

            if (isOpenOnStart)
            {
                // Placed instantly, with no tween or sound, so the level starts with the door
                // already open.
                isOpen = true;
                Vector3 position = transform.localPosition;
                position.y = closedPositionY + openShiftY;
                transform.localPosition = position;
            }
        }

        public void OpenDoorInAnyCase()
        {
            if (isOpen)
                return;

            isOpen = true;
            MoveDoor(closedPositionY + openShiftY);
        }

        public void CloseDoor()
        {
            if (!isOpen)
                return;

            isOpen = false;
            MoveDoor(closedPositionY);
        }

        private void MoveDoor(float positionY)
        {
            // Killing the previous tween lets a close interrupt a half-finished open and continue
            // from the current height.
            transform.DOKill();
            transform.DOLocalMoveY(positionY, moveDuration);

            if (doorSound)
                AudioPlatformer.Instance.PlaySoundShortAtPoint(doorSound, AudioPlatformer.AudioGroups.Effect, transform.position);
        }
    }
}
