/*
 * Spins the background about the view axis at RotatingSpeed degrees per second and fades the child
 * star sprite's alpha from 0 to 1 and back every 4 seconds.
 */
using UnityEngine;

namespace SpaceMap
{
    public class Background : MonoBehaviour
    {
        public float RotatingSpeed;

        [SerializeField]
        private SpriteRenderer childStars;

        private void Update()
        {
            transform.Rotate(Vector3.forward * (RotatingSpeed * Time.deltaTime));

            var color = childStars.color;
            color.a = Mathf.PingPong(Time.time / 2f, 1f);
            childStars.color = color;
        }
    }
}
