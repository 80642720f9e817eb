/*
 * Updates a health bar with the new health percent and whether health increased.
 */
namespace Platformer.Stats
{
	public interface IHealthIndicatorHandler
	{
		void UpdateHealthBar(bool isIncreasedHealt, float healthPercent);
	}
}//namespace
