/*
 * Moves this object vertically against the main camera's motion and leaves its x and z alone.
 */
using UnityEngine;

namespace Platformer
{
    public class PositionAnchorController : MonoBehaviour
    {
        private Transform cameraTran;
        private Vector3 originalPosition;
        private float defaultOffsetCameraY;

        void Start()
        {
            cameraTran = Camera.main.transform;
            originalPosition = transform.position;
            Invoke("SetStartCameraPosition", 0.3f);
        }

        void LateUpdate()
        {
            Vector3 pos = transform.position;

            // The offset is measured from the camera height sampled 0.3 s after Start, and is zero
            // before then: start y 2, baseline 5 and camera at 8 give y = -1.
            pos.y = originalPosition.y - (cameraTran.position.y - defaultOffsetCameraY);

            transform.position = pos;
        }

        private void SetStartCameraPosition()
        {
            defaultOffsetCameraY = cameraTran.position.y;
        }
    }
}
