using UnityEngine;

namespace Platformer.Animations
{
	// Put on the Animator's states (in Unity, on the states of the controller asset): tells the IAnimatorStateHanler
	// of the animator's object, or of its parents (an enemy's root above its body), that a state was entered or left.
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
