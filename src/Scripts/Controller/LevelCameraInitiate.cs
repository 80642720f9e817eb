/*
 * Sets up the camera and UI for a level when the scene loads. Awake reuses the object tagged
 * MainCamera or builds one from a prefab, and gives it the level bounds. It also reuses or creates
 * the PlatformerUI canvas, decides which GUI and background cameras the main camera drives, and
 * sets the attack joystick angle. A coroutine then snaps the camera to the spawn, runs an optional
 * zoomed-out preview and applies the level's camera size and y offset. Finally it removes the
 * bound markers and this component.
 */
using DG.Tweening;
using Platformer;
using Platformer.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Platformer.Initiate
{
    [DisallowMultipleComponent]
    public class LevelCameraInitiate : MonoBehaviour
    {
        [Header("Preload prefabs")]
        public GameObject mainCameraPrefab;
        public GameObject mainCanvasPrefab;
        public GameObject backgroundCameraPrefab;

        [Tooltip("In any case must be specified for main canvas")]
        public Camera guiCamera;
        [Tooltip("It is permitted not to specify")]
        public Camera backgroundCamera;

        [Tooltip("Minimal left bottom position bound camera")]
        [Header("Points be delete after initiate.")]
        public Transform minimalCameraPosition;
        [Tooltip("Maximal right top position bound camera")]
        public Transform maximalCameraPosition;

        /// <summary>
        /// A value of zero keeps the default for each of these four settings. A positive
        /// playerAttackAngle, cameraSize or previewCameraSize overrides it, and any nonzero
        /// yLevelOffset is applied.
        /// </summary>
        [Header("Start properties. You can leave of 0 for set default values.")]
        public float playerAttackAngle;

        public float cameraSize;
        public float previewCameraSize;
        public float yLevelOffset;

        [Tooltip("Allow changing Transform GUI Camera.")]
        [Header("Handle Cameras")]
        public bool isHandleGUICamera = true;
        [Tooltip("Allow changing Transform Background Camera.")]
        public bool isHandleBGCamera = true;


        public bool isShowControllsOnAwake = true;

        void Awake()
        {
            GameObject mainCameraObj = GameObject.FindWithTag("MainCamera");
            // Records whether the camera was freshly built, since the background camera handling
            // below depends on it.
            bool isGeneratecObj = mainCameraObj == null;

            if (isGeneratecObj)
            {
                // The camera is the prefab root's first child, not the root itself.
                mainCameraObj = Instantiate(mainCameraPrefab).transform.GetChild(0).gameObject;
            }

            CameraPlatformer cameraPlatformer = mainCameraObj.GetComponent<CameraPlatformer>();
            cameraPlatformer.SetLevelBoundaries(minimalCameraPosition, maximalCameraPosition);
            cameraPlatformer.SetBorders();

            PlatformerUI platformerUI = PlatformerUI.Instance;

            if (platformerUI == null)
            {
                platformerUI = Instantiate(mainCanvasPrefab).GetComponent<PlatformerUI>();
                //если переходим без анимации, то есть при рестарте
            }
            else if (isShowControllsOnAwake)
            {
                // Only a canvas that already exists is told to show its controls here.
                platformerUI.HideUI(false);
            }

            if (guiCamera!=null)
            {
                if (isHandleGUICamera)
                {
                    cameraPlatformer.SetGUICamera(guiCamera);
                }
                else
                {
                    cameraPlatformer.SetGUICamera(null, false);
                }
            }

            //Если камера генерировалась, или задан флаг на перегенерирование заднего плана
            if (isGeneratecObj || isHandleBGCamera)
            {
                // Skipped when the main camera already drives a background camera, so an existing
                // one is not replaced.
                if (!cameraPlatformer.IsHandleBgCamera())
                {
                    //Если был задан префаб а не камера, то генерируем из префаба камеру
                    if (backgroundCameraPrefab != null && backgroundCamera == null)
                    {
                        // A background camera assigned in the scene takes precedence over the
                        // prefab.
                        backgroundCamera = Instantiate(backgroundCameraPrefab).GetComponent<Camera>();
                    }

                    if (isHandleBGCamera && backgroundCamera!=null)
                    {
                        cameraPlatformer.SetBackgroundCamera(backgroundCamera);
                    }
                    else
                    {
                        cameraPlatformer.SetBackgroundCamera(null, false);
                    }
                }
            }
            else if (!isHandleBGCamera)
            {
                cameraPlatformer.SetBackgroundCamera(null, false);
            }

            if (playerAttackAngle > 0)
            {
                platformerUI.attackJoystick.SetHalfAngleAttack(playerAttackAngle);
            }
            else
            {
                platformerUI.attackJoystick.SetDefaultAngleAttack();
            }

            StartCoroutine(PreviewCameraAction(cameraPlatformer, platformerUI));
        }

        IEnumerator PreviewCameraAction(CameraPlatformer cameraPlatformer, PlatformerUI platformerUI)
        {
            // Waiting one frame lets other objects' Awake and Start run before the camera is moved
            // to the spawn.
            yield return null;

            cameraPlatformer.InstantMoveOnSpawn();

            if (previewCameraSize > 0)
            {
                platformerUI.HideUI(true);
                // Controls stay hidden while the camera takes 4 seconds to reach the preview size,
                // and are then shown again.
                cameraPlatformer.SetSize(previewCameraSize, 4);
                yield return new WaitForSeconds(4);
                platformerUI.HideUI();
            }

            if (cameraSize > 0)
            {
                // The level size is adjusted for the screen's aspect ratio before use, and is
                // followed by a 1-second wait.
                float sizeByAspect = SpaceMap.CameraAspectResize.CurrentCameraSize(cameraSize, cameraPlatformer.GetMainCamera().aspect);
                cameraPlatformer.SetSize(sizeByAspect);
                yield return new WaitForSeconds(1);
            }
            else if (previewCameraSize > 0)
            {
                // With a preview but no level size, the camera goes back from the preview size to
                // the default.
                cameraPlatformer.SetSizeDefault();
            }

            if (yLevelOffset != 0)
            {
                cameraPlatformer.SetOffsetYaxis(yLevelOffset);
            }

            // The bound markers must survive until this point, because they are destroyed only
            // once the preview sequence ends.
            Destroy(minimalCameraPosition.gameObject);
            Destroy(maximalCameraPosition.gameObject);
            Destroy(this);
        }
    }
}
