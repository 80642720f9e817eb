/*
 * Attack behaviour hooks named after component lifecycle steps. AttackAwake supplies the fire rate
 * and movement speed, and GetIsReadyToAttack is a readiness check.
 */
namespace SpaceFly.Enemies
{
	public interface IAttackBehaviour
	{
		void AttackAwake (float fireRate, float movementSpeed);
		void AttackStart ();
		void AttackOnEnable ();
		void AttackOnDisable ();
		void AttackFixedUpdate ();

		bool GetIsReadyToAttack ();
	}
}
