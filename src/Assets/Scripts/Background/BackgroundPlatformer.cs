/*
 * Scrolls and wraps background layers relative to the main camera, optionally with a constant
 * drift. When the camera moved since the last LateUpdate, every layer takes the camera offset
 * scaled per axis plus its drift; when it did not, only drifting layers advance. Each layer wraps
 * its local x back into a band one tile wide on each side of its starting x. The tile width comes
 * from the inspector or from the layer's first child sprite. scrollMultiplier, set from outside,
 * scales all drift speeds, and a scene switch only re-caches the camera.
 */
using UnityEngine;
using System.Collections;

namespace Platformer.Background
{
    public class BackgroundPlatformer : MonoBehaviour, IOnSwitchScene
    {
        #region Fields

        [Header("Fill only the fields you want to use.")]
        [Header("If the offset is equal to the length of the sprite then you can not designate 'TileSizeX'.")]
        [Header("If 'TileSizeX' < 0.0f then be deactivate refresh position.")]
        public BackgroundPlatformerParams[] BGLayers;

        /// <summary>
        /// Serialized, so the first UpdateBackgroundPosition in Start offsets layers by this value
        /// minus the camera position; with the default zero, that is the camera's negated position.
        /// </summary>
        [SerializeField]
        private Vector2 previousCamPos;

        private Transform cameraTransform;

        private float scrollMultiplier = 1f;

        #endregion

        #region HERO

        private void Start()
        {
            InitCamera();
            InitLayers();
            UpdateBackgroundPosition();
        }

        private void LateUpdate()
        {
            // Compares only x and y, so a change in z alone counts as no move.
            if (previousCamPos == (Vector2)cameraTransform.position)
            {
                for (int i = 0, count = BGLayers.Length; i < count; i++)
                    BGLayers[i].ScrollUpdate(scrollMultiplier);
                return;
            }

            UpdateBackgroundPosition();
        }

        #endregion
        #region Logic

        private void InitCamera()
        {
            cameraTransform = Camera.main.transform;
        }

        private void InitLayers()
        {
            foreach (var layer in BGLayers)
                layer.Initiate();
        }

        private void UpdateBackgroundPosition()
        {
            // Previous minus current, so layers with a positive factor shift opposite to the
            // camera's step.
            Vector2 cameraOffset = previousCamPos - (Vector2)cameraTransform.position;

            for (int i = 0, count = BGLayers.Length; i < count; i++)
                BGLayers[i].UpdatePosition(cameraOffset, scrollMultiplier);

            previousCamPos = cameraTransform.position;

        }

        /// <summary>
        /// Keeps LateUpdate off until the camera is re-cached at the end of the frame.
        /// OnSwitchScene passes no callback, so layer origins and bounds stay as first set.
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
            if (enabled) StartCoroutine(InitilizationSystem(null));
        }

        /// <summary>
        /// 0 stops all drift; negative values reverse it.
        /// </summary>
        public void SetScrollmultiplier(float scrollMultiplier)
        {
            this.scrollMultiplier = scrollMultiplier;
        }

        #endregion

        [System.Serializable]
        public class BackgroundPlatformerParams
        {

            #region Fields

            [SerializeField]
            private Transform spritesParent;

            /// <summary>
            /// Factor per axis on the camera offset; isWorldX or isWorldY adds 1 to it.
            /// </summary>
            [SerializeField]
            private Vector2 scaleOffsetCamera;
            [SerializeField]
            private float scrollSpeed;

            [SerializeField]
            private float tileSizeX;
            [SerializeField]
            private bool isWorldY;
            [SerializeField]
            private bool isWorldX;

            private float minimumXPosition;
            private float maximumXPosition;

            private Vector3 originPositionParent;

            #endregion
            /// <summary>
            /// Must run before UpdatePosition or ScrollUpdate, since it fixes the origin and the
            /// wrap band. A negative tileSizeX turns wrapping off. A value of 0 measures the first
            /// child's SpriteRenderer width, or falls back to -1 if that child has none. Origin x 3
            /// with tile 10 gives the band -7 to 13.
            /// </summary>
            public void Initiate()
            {
                originPositionParent = Position;

                if (tileSizeX < 0f)
                    return;

                if (tileSizeX == 0f)
                {
                    SpriteRenderer spriteSize = spritesParent.GetChild(0).GetComponent<SpriteRenderer>();
                    if (spriteSize)
                        tileSizeX = spriteSize.bounds.size.x;
                    else
                    {
                        tileSizeX = -1;
                        return;
                    }
                }

                maximumXPosition = originPositionParent.x + tileSizeX;
                minimumXPosition = originPositionParent.x - tileSizeX;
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
            public void UpdatePosition(Vector2 cameraOffset, float scrollMultiplier)
            {
                Vector3 newPosition = Position;

                // Example: a camera offset of -1 with scale 0.5 and isWorldX set gives a shift of
                // -1.5.
                newPosition.x += cameraOffset.x * (scaleOffsetCamera.x + (isWorldX ? 1f : 0f));
                // Drift is also added on frames where the camera moved, so together with
                // ScrollUpdate it advances every frame.
                newPosition.x += scrollSpeed * scrollMultiplier * Time.deltaTime;

                newPosition.y += cameraOffset.y * (scaleOffsetCamera.y + (isWorldY ? 1f : 0f));


                CheckBounds(ref newPosition.x);
                Position = newPosition;
            }

            public void ScrollUpdate(float scrollMultiplier)
            {
                if (scrollSpeed != 0f)
                {
                    Vector3 newPosition = Position;
                    newPosition.x += scrollSpeed * scrollMultiplier * Time.deltaTime;

                    CheckBounds(ref newPosition.x);
                    Position = newPosition;
                }
            }

            private void CheckBounds(ref float newPositionX)
            {
                if (tileSizeX < 0)
                    return;

                // C# % keeps the dividend's sign. With origin 0 and tile 10, x 12.5 wraps to 2.5
                // and x -13 wraps to -3, each one tile from where it was. Values exactly on a band
                // edge are not wrapped.
                if (newPositionX < minimumXPosition || newPositionX > maximumXPosition)
                    newPositionX = originPositionParent.x + (newPositionX - originPositionParent.x) % tileSizeX;
            }

            #endregion
        }
    }
}
