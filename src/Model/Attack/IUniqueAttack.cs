using Platformer.Enemy;
using UnityEngine;

namespace Platformer.Attack
{
	/// <summary>
	/// Bundles the visuals, damage over time and death effect of one AttackType, which it also
	/// exposes.
	/// </summary>
	public interface IUniqueAttack
	{
		GameObject GetEffectOnAttack(Transform spawnPosition); //instantiate transform

		float DurationEffect 	{get;}
		Color GetColorEntity ();

		float DOTValue			{get;} //this one is Damage Over Time
		float DOTDelay			{get;} //value of delay for this DOT
				
		float AnimationSpeed 	{get;}
		Color ColorAmmunition   {get;}

		AttackType AttackType   {get; }


		bool  ApplyAttackCounts (int atackCount, EnemyCore targetEntity);
		bool  IsEnabledPerAttack();
		bool  IsPlayDieAnimation();
		GameObject GetDieEffect(Transform spawnPosition);
	}
}//namespacr
