namespace Platformer
{
	public interface IAttackHandler
	{	
		void StartAttack(); //this is for {ENEMY} behaviours, cause enemy can have several behaviours
		
		bool ArrowAttack(float angle, float xDirection, bool shoot);  //angle used for visible aiming
		/// <summary>
		/// Pairs with ArrowAttack and ends the aimed attack it began.
		/// </summary>
		void ArrowAttackStop();
	}
}//namespace
