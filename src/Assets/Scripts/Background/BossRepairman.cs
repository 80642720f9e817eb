/*
 * Swaps the renderer's sprite with a spare one every 5 to 10 seconds and rocks the object around
 * its Y axis, doing either only while the renderer is visible to a camera.
 */
namespace Platformer.Background
{
    using UnityEngine;

    public class BossRepairman : MonoBehaviour
    {
        public SpriteRenderer mainRenderer;
        public Sprite toggleSprite;
        public ParticleSystem particle;

        float nextToggleTime;

        void Update()
        {
            if (mainRenderer.isVisible == false)
            {
                return;
            }

            // nextToggleTime starts at 0, so the first visible frame swaps at once.
            if (this.nextToggleTime < Time.time)
            {
                this.nextToggleTime = Time.time + Random.Range(5f, 10f);
                var buffSprite = mainRenderer.sprite;
                mainRenderer.sprite = this.toggleSprite;
                this.toggleSprite = buffSprite;
            }

            // PingPong goes 0 to 1 and back over 2 seconds, so the Y angle sweeps between 0 and 30
            // degrees.
            transform.localEulerAngles = new Vector3(0, Mathf.PingPong (Time.time, 1) * 30, 0);
        }

    }
}
