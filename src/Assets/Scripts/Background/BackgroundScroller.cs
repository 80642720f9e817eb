/*
 * Slides this transform left from its start in a loop one tile width long. The width is taken at
 * Start from the assigned sprite or the first child's SpriteRenderer, and the sprite reference is
 * dropped after measuring.
 */
using UnityEngine;

namespace Platformer.Background
{
    public class BackgroundScroller : MonoBehaviour
    {
        #region Fields
        [SerializeField]
        private float scrollSpeed;

        [SerializeField]
        private SpriteRenderer mainSpriteLength;

        private float tileSizeX;


        private float timeValue;

        private Vector3 startPosition;

        private float lastPositionCameraX;
        #endregion
        #region HERO

        private void Start()
        {
            startPosition = transform.localPosition;
            if (!mainSpriteLength)
                mainSpriteLength = transform.GetChild(0).GetComponent<SpriteRenderer>();

            tileSizeX = mainSpriteLength.bounds.size.x;
            mainSpriteLength = null;
        }

        private void Update()
        {
            // Mathf.Repeat wraps into [0, tileSizeX): with tile 20, a time value of 25 gives 5 and
            // -3 gives 17, so negative speeds loop too.
            timeValue += Time.deltaTime * scrollSpeed;
            float movePosition = Mathf.Repeat(timeValue, tileSizeX);
            transform.localPosition = startPosition + Vector3.left * movePosition;
        }
        #endregion
    }
}
