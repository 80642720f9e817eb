/*
 * Hooks for health setup, reuse, trigger contacts and damage that AsteroidPool and others call
 * without knowing the concrete type.
 */
using UnityEngine;

namespace SpaceFly.Enemies
{    
	public interface IWreckBehaviour 
	{
		void WreckAwake(float health);
		void WreckStart();
		void WreckOnEnable();
		void WreckOnTriggerEnter2D(Collider2D other);
		void TakeDamage (float damage);
	}
}
