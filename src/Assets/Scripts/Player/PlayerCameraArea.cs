/*
 * A trigger zone that changes the main camera's size, borders and vertical offset, and optionally
 * its look range and locked direction, while the player is inside. It restores the defaults on
 * exit or on level reload. isActive stops repeated entries from reapplying the settings and stops
 * an exit from resetting a zone that never applied them. ChangeCamera subscribes RefreshCamera to
 * the UI reload event and RefreshCamera unsubscribes, so each activation pairs with one reset.
 */
using DG.Tweening;
using UnityEngine;

namespace Platformer.Player
{
    public class PlayerCameraArea : MonoBehaviour
    {
        public float cameraSize;

        /// <summary>
        /// When false, leaving keeps the zone's settings and isActive stays true, so entering again
        /// does nothing until a reload resets the zone.
        /// </summary>
        public bool isResetSizeOnExit = true;
        public float durationResize = 1.8f;
        public float lookedOffset;
        public bool fixedDirection = false;
        public float offsetY;

        /// <summary>
        /// One-shot: the next activation resizes in 40% of durationResize, so 1.8 s becomes 0.72 s,
        /// and then the flag clears.
        /// </summary>
        public bool isNextEnterFaster;

        private bool isActive;

        public Transform cemeraMinimum;
        public Transform cameraMaximum;
        private CameraPlatformer cameraPlatformer;

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (!isActive && collision.CompareTag("Player"))
            {
                ChangeCamera();
            }

        }

        private void OnTriggerExit2D(Collider2D collision)
        {
            if (isResetSizeOnExit && isActive && collision.CompareTag("Player"))
            {
                RefreshCamera();
            }
        }

        public void ChangeCamera()
        {
            isActive = true;

            // Looked up lazily. RefreshCamera relies on an earlier ChangeCamera having set it.
            if (cameraPlatformer is null)
                cameraPlatformer = Camera.main.GetComponent<CameraPlatformer>();

            // A zero offset leaves the look range and direction unchanged. Otherwise its magnitude
            // becomes the range and the signed value goes to LockDirection.
            if (lookedOffset != 0)
            {
                cameraPlatformer.LookedRange = Mathf.Abs(lookedOffset);
                if (fixedDirection)
                    cameraPlatformer.LockDirection(lookedOffset);
            }

            cameraPlatformer.SetOffsetYaxis(offsetY);
            cameraPlatformer.SetBorders(cameraSize, cemeraMinimum, cameraMaximum);

            float duration;
            if (isNextEnterFaster)
            {
                isNextEnterFaster = false;
                duration = durationResize * 0.4f;
            }
            else
            {
                duration = durationResize;
            }

            cameraPlatformer.SetSize(cameraSize, duration);

            PlatformerUI.Instance.OnReloadLevel += RefreshCamera;
        }

        public void RefreshCamera()
        {
            isActive = false;

            PlatformerUI.Instance.OnReloadLevel -= RefreshCamera;

            if (lookedOffset != 0)
            {
                cameraPlatformer.SetDefaultLookedRange();
                if (fixedDirection)
                    cameraPlatformer.UnlockDirection();
            }

            cameraPlatformer.SetDefaultOffsetYaxis();

            cameraPlatformer.SetSizeDefault(this.durationResize, true);
        }
    }
}
