/*
 * Drives a conveyor surface through its SurfaceEffector2D and keeps the scrolling background in
 * step with it. SetSpeed gives the background a scroll multiplier equal to the new speed divided
 * by the speed captured at Start. SetActive switches both components on or off together.
 */
using Platformer.Background;
using UnityEngine;

namespace Platformer.LevelLogic
{
    [RequireComponent(typeof(BackgroundPlatformer))]
    [RequireComponent(typeof(SurfaceEffector2D))]
    public class ConveyorLogic : MonoBehaviour, IMovableHandler
    {
        private SurfaceEffector2D surfaceEffector2D;
        private BackgroundPlatformer backgroundPlatformer;

        /// <summary>
        /// Captured in Start, after Awake has cached the components. If the effector is disabled at
        /// that moment, GetSpeed returns 0 and 0 becomes the default.
        /// </summary>
        private float defaultSpeed;

        void Awake()
        {
            surfaceEffector2D = GetComponent<SurfaceEffector2D>();
            backgroundPlatformer = GetComponent<BackgroundPlatformer>();
        }

        private void Start()
        {
            defaultSpeed = GetSpeed();
        }

        public float GetSpeed()
        {
            return surfaceEffector2D.enabled ? surfaceEffector2D.speed : 0;
        }

        public void SetSpeed(float speed)
        {
            // The multiplier is relative to the starting speed: a default of 2 and a new speed of
            // 4 give a multiplier of 2.
            backgroundPlatformer.SetScrollmultiplier(speed / defaultSpeed);
            surfaceEffector2D.speed = speed;
        }

        public void SetSpeedDefault()
        {
            SetSpeed(defaultSpeed);
            // Forces the background multiplier to exactly 1 after SetSpeed has set it from the
            // ratio.
            backgroundPlatformer.SetScrollmultiplier(1);
        }

        public void SetActive(bool isActive)
        {
            surfaceEffector2D.enabled = isActive;
            backgroundPlatformer.enabled = isActive;
        }

        public float GetSpeedIncrease()
        {
            return 0;
        }
    }
}
