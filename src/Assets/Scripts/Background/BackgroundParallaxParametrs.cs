/*
 * Drags each listed background transform against the main camera's motion, with a scale per axis
 * and smoothing based on frame time. LateUpdate compares the camera with the position stored last
 * frame. On a change, every background gets its own target and moves part of the way toward it,
 * and then the stored position is updated. OnSwitchScene pauses this for a frame and resyncs the
 * stored camera position, so the jump between scenes is not applied as parallax.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Platformer.Background
{
    public class BackgroundParallax : MonoBehaviour, IOnSwitchScene
    {
        #region Fields
        public float smoothing;

        private Transform cam;
        private Vector3 previousCamPos;
        [Header("STOP USE THIS SCRIPT")]
        [Header("This scrip be deleted")]
        [Header("Use only BackgroundPlatformer")]
        public List<BackgroundParallaxParametrs> backgrounds = new List<BackgroundParallaxParametrs>();

        private bool isActive = true;
        #endregion

        #region HERO
        private void Start()
        {
            cam = Camera.main.transform;
            previousCamPos = cam.position;
        }

        private void LateUpdate()
        {
            if (!isActive)
                return;

            // If the cached camera is gone, the access throws; the catch re-fetches Camera.main
            // and skips the frame.
            try
            {
                if (previousCamPos == cam.position)
                    return;

            }
            catch
            {
                cam = Camera.main.transform;
                previousCamPos = cam.position;
                return;
            }

            // Target in world space per layer. A camera step of +2 in x with parallaxScaleX 0.5
            // gives -1. With smoothing 10 and a 0.02 s frame, Lerp's t is 0.2, so the layer moves
            // -0.2. The rest is not carried into later frames, because previousCamPos is reset
            // below.
            Vector3 parallax;
            for (int i = 0; i < backgrounds.Count; i++)
            {
                parallax = backgrounds[i].background.position;
                if (backgrounds[i].parallaxScaleX != 0)
                    parallax.x += (previousCamPos.x - cam.position.x) * backgrounds[i].parallaxScaleX;
                if (backgrounds[i].parallaxScaleY != 0)
                   parallax.y += (previousCamPos.y - cam.position.y) * backgrounds[i].parallaxScaleY;

                backgrounds[i].background.position = Vector3.Lerp(backgrounds[i].background.position, parallax, smoothing * Time.deltaTime); ;
              
            }

            previousCamPos = cam.position;
        }

        private void DontDestroyThis_OnSwitchScene()
        {
            StartCoroutine(OnSwitchSceneCorotin());
        }
        #endregion

        #region SYSTEM
        private System.Collections.IEnumerator OnSwitchSceneCorotin()
        {
            // isActive gates LateUpdate during the wait.
            isActive = false;
            yield return new WaitForEndOfFrame();
            previousCamPos = cam.position;
            isActive = true;
        }

        public void OnSwitchScene()
        {
            StartCoroutine(OnSwitchSceneCorotin());
        }

        #endregion
    }


    [System.Serializable]
    public class BackgroundParallaxParametrs
    {

        public Transform background;
        /// <summary>
        /// 0 skips the axis; the sign decides whether the layer moves against or with the camera.
        /// </summary>
        public float parallaxScaleX;
        public float parallaxScaleY;

    }
}
