/*
 * Moves background layers to follow the main camera within optional limits. Start disables the
 * component, waits for the end of the frame, caches the camera transform and records each layer's
 * starting local position, then re-enables it, so LateUpdate only runs after setup. Each
 * LateUpdate that sees the camera moved hands every layer the camera's frame offset and its height
 * above defaultHeightCamera. Each layer then shifts and clamps its own parent transform. A scene
 * switch repeats the camera caching but keeps the recorded layer origins.
 */
using UnityEngine;
using System.Collections;

namespace Platformer.Background
{
    public class BackgroundLimits : MonoBehaviour, IOnSwitchScene
    {
        #region Fields

        /// <summary>
        /// Camera height at which Y-tracking layers sit exactly at their recorded origin.
        /// </summary>
        [SerializeField]
        private float defaultHeightCamera;

        public BackgroundPlatformerParams[] BGLayers;

        private Transform cameraTransform;
        private Vector3 previousCamPos;

        #endregion

        #region HERO

        private void Start()
        {
            StartCoroutine(InitilizationSystem(InitLayers));
        }

        private void LateUpdate()
        {
            // Reading the position throws when no camera is cached or the cached one was
            // destroyed. The catch then picks up Camera.main and skips this frame, so the jump to
            // the new camera is never applied.
            try
            {
                if (previousCamPos == cameraTransform.position) return;
            }
            catch
            {
                InitCamera();
                return;
            }

            // Previous minus current, so a camera step of +1 in x yields -1.
            Vector2 cameraOffset = new Vector2(previousCamPos.x - cameraTransform.position.x,
                previousCamPos.y - cameraTransform.position.y);
            float cameraOffsetByDefaultHeigh = cameraTransform.position.y - defaultHeightCamera;

            for (int i = 0, count = BGLayers.Length; i < count; i++)
                BGLayers[i].UpdatePosition(cameraOffset, cameraOffsetByDefaultHeigh);

            previousCamPos = cameraTransform.position;
        }

        #endregion

        #region Logic

        private void InitCamera()
        {
            cameraTransform = Camera.main.transform;
            previousCamPos = cameraTransform.position;
        }

        private void InitLayers()
        {
            foreach (var layer in BGLayers)
                layer.Initiate();
        }

        /// <summary>
        /// Disabling the component keeps LateUpdate from reading an uncached camera until caching
        /// runs at the end of the current frame.
        /// </summary>
        private IEnumerator InitilizationSystem(System.Action callback)
        {
            enabled = false;
            yield return new WaitForEndOfFrame();
            InitCamera();
            if (callback != null) callback();
            enabled = true;
        }

        public void OnSwitchScene()
        {
            // Only restarts while enabled, so a second call during a pending setup is ignored.
            // Passing null keeps the existing layer origins.
            if (enabled) StartCoroutine(InitilizationSystem(null));
        }

        #endregion

        [System.Serializable]
        public class BackgroundPlatformerParams
        {

            #region Fields

            [SerializeField]
            private Transform spritesParent;

            [SerializeField]
            private bool isWorldY = true;
            [SerializeField]
            private bool isWorldX;

            [SerializeField]
            private Vector2 minimumLimits;
            [SerializeField]
            private Vector2 maximumLimits;

            private Vector3 originPositionParent;

            #endregion
            public void Initiate()
            {
                originPositionParent = Position;

            }

            public Vector3 Position
            {
                set
                {
                    spritesParent.localPosition = value;
                }
                get
                {
                    return spritesParent.localPosition;
                }
            }

            #region LOGIC
            /// <summary>
            /// X follows the camera's frame offset cumulatively, while Y is set absolutely from the
            /// origin: with origin 0, defaultHeightCamera 2 and the camera at 5, y becomes -3.
            /// </summary>
            public void UpdatePosition(Vector2 cameraOffset, float cameraOffsetByDefault)
            {
                Vector3 newPosition = Position;

                if (isWorldX)
                    newPosition.x += cameraOffset.x;
                if (isWorldY)
                    newPosition.y = originPositionParent.y - cameraOffsetByDefault;

                ClempOnePosition(ref newPosition.x, minimumLimits.x, maximumLimits.x);
                ClempOnePosition(ref newPosition.y, minimumLimits.y, maximumLimits.y);

                Position = newPosition;
            }

            /// <summary>
            /// A limit of 0 disables that side, and only one side is checked per call: with minimum
            /// -4 and maximum 0, x = -6 becomes -4, but x = 3 is left as is.
            /// </summary>
            private void ClempOnePosition(ref float newPosition, float minimum, float maximum)
            {
                if (minimum != 0f && newPosition < minimum)
                    newPosition = minimum;
                else if (maximum != 0f && newPosition > maximum)
                    newPosition = maximum;
            }

            #endregion
        }
    }
}
