/*
 * A callback contract for objects that are told when an Animator state on a given layer is entered
 * or exited.
 */
using UnityEngine;

namespace Platformer.Animations
{
    	public interface IAnimatorStateHanler
	{
		void OnAnimatorStateEnter(AnimatorStateInfo stateInfo, int layerIndex);
		void OnAnimatorStateExit (AnimatorStateInfo stateInfo, int layerIndex);
	}
}//namespace
