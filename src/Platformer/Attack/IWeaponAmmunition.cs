/*
 * Declares a weapon ammunition store. It is set up through InitAmmunition with a bullet
 * controller, a usage amount and an IAmmunitionEvents receiver. It exposes checks for sufficient
 * ammo and reload state, along with use, reload and an out-of-ammo sound.
 */
using Platformer;
using UnityEngine;

namespace Platformer.Attack
{
	public interface IWeaponAmmunition
	{
		bool                          IsNowReloading{ get; }

		void InitAmmunition          (BulletsParticleControll bulletsController, 
			                          float ammunitionUsage, 
			                          IAmmunitionEvents visualHandler);

		bool IsEnoughAmmunition();
		void UseAmmunition();
		void ReloadAmmunition();

		void PlayNoAmmunSound();
	}
}//namespace
