/*
 * Receives ammunition changes, emptying and reloading. InitAmmunition in IWeaponAmmunition takes
 * one as its handler.
 */
namespace Platformer.Attack
{
	public interface IAmmunitionEvents
	{
		void OnChangeAmmunition (float amount);
		void OnAmmunitionEmpty();
		void OnReloadAmmunition();
	}
}//namespacr
