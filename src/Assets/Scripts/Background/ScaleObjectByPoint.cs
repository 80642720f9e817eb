/*
 * Stretches the object's y scale each LateUpdate so its height spans from its own position up to
 * scalePoint.
 */
using UnityEngine;

namespace Platformer.Background
{
    public class ScaleObjectByPoint : MonoBehaviour
    {
        public Transform scalePoint;

        private float lastPosition;
        private float originHigh;

        private void Start()
        {
            SpriteRenderer spriteSize = transform.GetChild(0).GetComponent<SpriteRenderer>();

            // World height of the first child's sprite at the starting scale, used as the height
            // for a y scale of 1.
            originHigh = spriteSize.bounds.size.y;
        }

        private void LateUpdate()
        {
            // Skips moves of less than 0.005 units since the last applied position; lastPosition
            // starts at 0.
            if (Mathf.Abs(lastPosition - scalePoint.position.y) < 0.005f)
                return;

            Vector3 newScale = transform.localScale;
            float heigh = scalePoint.position.y - transform.position.y;
            // A height of 5 over an original 2 gives a y scale of 2.5; a point below the object
            // gives a negative scale.
            newScale.y = heigh / originHigh;
            transform.localScale = newScale;
            lastPosition = scalePoint.position.y;

        }
    }
}
