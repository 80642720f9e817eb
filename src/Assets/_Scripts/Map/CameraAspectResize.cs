/*
 * Widens an orthographic camera's view on screens narrower than 5:3. Awake scales the camera's
 * size once for its aspect ratio and then removes this component, leaving the camera in place. The
 * aspect class is cached in a static field. CurrentAspect computes it lazily from the main camera,
 * and CurrentCameraSize updates it on every call.
 */
using UnityEngine;

namespace SpaceMap
{
    [RequireComponent(typeof(Camera))]
    public class CameraAspectResize : MonoBehaviour
    {
        public enum AspectRatio
        {
            none,
            r16_9,
            r5_3,
            r16_10,
            r3_2,
            r4_3
        }

        /// <summary>
        /// Shared by all instances. none means no aspect has been classified yet.
        /// </summary>
        private static AspectRatio currAspect = AspectRatio.none;

        private void Awake()
        {
            var cacheCamera = GetComponent<Camera>();

            cacheCamera.orthographicSize = CurrentCameraSize(cacheCamera.orthographicSize, cacheCamera.aspect);
            // Removes only this component once the size is set.
            Destroy(this);
        }

        public static AspectRatio CurrentAspect
        {
            get
            {
                if (currAspect == AspectRatio.none)
                {
                    var cam = Camera.main;
                    if (cam)
                    {
                        CalculateAspect(cam.aspect);
                    }
                }
                return currAspect;
            }
        }

        public static float CurrentCameraSize(float defaultSize, float aspectRatio)
        {
            switch (CalculateAspect(aspectRatio))
            {
                case AspectRatio.r16_10:
                    // Scaling the size keeps the same visible width as the aspect narrows. For
                    // example, size 5 on 4:3 becomes 5 × 1.315 = 6.575.
                    return defaultSize * 1.1f;
                case AspectRatio.r3_2:
                    return defaultSize * 1.158f;
                case AspectRatio.r4_3:
                    return defaultSize * 1.315f;
                default:
                    return defaultSize;
            }
        }

        private static AspectRatio CalculateAspect(float aspectRatio)
        {
            // 16:9 (≈1.78) and wider count as r16_9, and values above 1.6 up to 1.7 count as r5_3
            // (≈1.67).
            if (aspectRatio >= 1.7)
            {
                currAspect = AspectRatio.r16_9;
            }
            else if (aspectRatio > 1.6f)
            {
                currAspect = AspectRatio.r5_3;
            }
            else if (aspectRatio == 1.6f)
            {
                currAspect = AspectRatio.r16_10;
            }
            else if (aspectRatio >= 1.5)
            {
                currAspect = AspectRatio.r3_2;
            }
            else
            {
                // Anything under 1.5, such as 4:3 (≈1.33), counts as r4_3.
                currAspect = AspectRatio.r4_3;
            }
            return currAspect;
        }
    }
}
