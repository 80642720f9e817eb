using UnityEngine;

namespace Platformer.Background
{
    /// <summary>
    /// Rotates the background around its local X axis as the camera moves horizontally.
    /// </summary>
    public class BacgroundRotationParalax : MonoBehaviour
    {
        public Transform background;

        // How smooth the movement is.
        public float smoothing;

        // How aggressively the background moves
        public float parallaxScaleX;

        // The transform of the camera.
        private Transform cam;

        // The position of the camera in the previous frame.
        private Vector3 previousCamPos;

        private void LateUpdate()
        {
            // The first frame only records the camera. Camera.main needs a camera tagged
            // MainCamera.
            if (cam == null)
            {
                cam = Camera.main.transform;
                previousCamPos = cam.position;
                return;
            }

            if (previousCamPos == cam.position)
                return;

            // A camera move of +0.5 with parallaxScaleX 4 gives -2 degrees.
            float parallaxRot = (previousCamPos.x - cam.position.x) * parallaxScaleX;

            Vector3 targetRot = background.localEulerAngles;
            targetRot.x += parallaxRot;

            // Only a fraction of this frame's offset is applied. Smoothing 5 at 60 fps gives t ≈
            // 0.083, so about -0.17 degrees. The rest is not carried over to the next frame.
            background.localEulerAngles = Vector3.Lerp(background.localEulerAngles, targetRot, smoothing * Time.deltaTime);

            previousCamPos = cam.position;
        }
    }
}
