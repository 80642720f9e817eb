// The enemies' Spine body: a SkeletonAnimator that does not pose itself each frame, but is updated by its owner
// (an enemy's RendererUpdate, a boss's Update) through IUpdateLogicHandler, and only while enabled
// (RendererVisibleHandler turns it off while the body is out of sight).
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
