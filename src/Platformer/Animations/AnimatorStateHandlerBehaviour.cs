using UnityEngine;

namespace Platformer.Animations
{
	/// <summary>
	/// Forwards state enter and exit to the nearest IAnimatorStateHanler on the animator's object
	/// or its parents, and does nothing when there is none. The handler is looked up on every call,
	/// so one behaviour can serve many animators.
	/// </summary>
	public class AnimatorStateHandlerBehaviour : StateMachineBehaviour
	{
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			IAnimatorStateHanler handler = animator.GetComponentInParent<IAnimatorStateHanler>();
			if (handler != null)
				handler.OnAnimatorStateEnter(stateInfo, layerIndex);
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			IAnimatorStateHanler handler = animator.GetComponentInParent<IAnimatorStateHanler>();
			if (handler != null)
				handler.OnAnimatorStateExit(stateInfo, layerIndex);
		}
	}
}//namespace
