using DG.Tweening;
using UnityEngine;

namespace Platformer.LevelLogic
{
    // The other half of MoveToPointThis: the move itself, a tween of the body to the next of the points
    // (also called by name: Invoke("TweenMove")); at its end the pylon can be moved again.
    public partial class MoveToPointThis
    {
        private const float tweenMoveDuration = 1.5f;

        void TweenMove()
        {
            currPositionId++;

            rigidbody2D.DOKill();
            rigidbody2D.DOMove(points[currPositionId].position, tweenMoveDuration).OnComplete(() => isCanMove = true);
        }
    }
}
