/*
 * A contract for stunnable objects with a Rigidbody2D. They report stun state, can be stunned with
 * or without a duration, can have the stun cancelled, and can show a stun effect. The overload
 * without a duration defaults changeIsKinematic to true, and the one with a duration defaults it
 * to false.
 */
using UnityEngine;

namespace Platformer
{
	public interface         IStunningHandller
	{
		bool                  IsStunned {get;}
		                      
		void                  SetStunned       (bool changeIsKinematic = true);
		void                  CancelStunning   ();

		void                  SetStunned       (float duration, bool changeIsKinematic = false);
		void                  ShowStunnedEffect();

		Rigidbody2D rigidbody2D{get;}
	}
}//namespace
