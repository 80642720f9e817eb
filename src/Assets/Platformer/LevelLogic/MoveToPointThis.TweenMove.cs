/*
 * Tween-based move step for MoveToPointThis: each call targets the next point and slides the
 * rigidbody there with DOTween.
 */
using DG.Tweening;
using UnityEngine;

namespace Platformer.LevelLogic
{
    public partial class MoveToPointThis
    {
        private const float tweenMoveDuration = 1.5f;

        void TweenMove()
        {
            currPositionId++;

            // The index is raised first, so from index 0 the target is points[1]; killing the old
            // tween stops two moves from competing, and isCanMove returns only when the new tween
            // completes.
            rigidbody2D.DOKill();
            rigidbody2D.DOMove(points[currPositionId].position, tweenMoveDuration).OnComplete(() => isCanMove = true);
        }
    }
}
