/*
 * A Spine SkeletonAnimator that advances only when UpdateLogic is called, and reports that it
 * needs updating while the component is enabled.
 */
using Spine.Unity;

namespace Platformer.Enemy
{
    public class SkeletonAnimatorUpdatable : SkeletonAnimator, IUpdateLogicHandler
    {
        // The owner calls UpdateLogic instead.
        public override void Update()
        {
        }

        public bool IsRequiredUpdate()
        {
            return enabled;
        }

        public void UpdateLogic()
        {
            base.Update();
        }
    }
}
