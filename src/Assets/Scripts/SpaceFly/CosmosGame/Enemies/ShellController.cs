/*
 * Passes each particle hit on to any IWreckBehaviour on the struck object as one point of damage.
 */
using UnityEngine;
using SpaceFly.Enemies;

namespace SpaceFly
{
	public class ShellController : MonoBehaviour {

		void OnParticleCollision(GameObject other)
		{
			IWreckBehaviour wreck = other.GetComponent<IWreckBehaviour>();
			if (wreck != null)
				wreck.TakeDamage(1);
		}
	}
}
