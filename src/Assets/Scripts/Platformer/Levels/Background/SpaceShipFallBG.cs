/*
 * Background blink effect. A hidden ship is shown at a start point, flown in one second to the
 * skeleton's position, then hidden while the skeleton plays its explosion animation once. IsActive
 * always returns true, so the blink is never suppressed by this class.
 */
namespace Platformer.Background
{
    using UnityEngine;
    using Spine.Unity;
    using DG.Tweening;

    public class SpaceShipFallBG : BlinkingCore
    {
        [SerializeField]
        SkeletonAnimation skeletonAnimation;

        [SerializeField]
        Transform startPosition;

        [SerializeField]
        Transform spaceShip;

        protected override void BlinkingContent()
        {
            spaceShip.gameObject.SetActive(true);
            spaceShip.position = startPosition.position;
            spaceShip.DOMove(skeletonAnimation.transform.position, 1f).OnComplete(this.Explosion);
        }

        protected override bool IsActive()
        {
            return true;
        }

        void Explosion()
        {
            spaceShip.gameObject.SetActive(false);
            // Plays "animation" on track 0 without looping.
            skeletonAnimation.state.SetAnimation(0, "animation", false);
        }
    }
}
