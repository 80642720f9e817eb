/*
 * Times the spawning of small, medium and large asteroids at the screen points in Constants, with
 * a separate timer and pool for each size. Each Handle method adds Time.deltaTime to its timer, so
 * it expects one call per frame; once the timer passes that size's spawn time, it activates an
 * asteroid at a random screen point and restarts the timer. All three sizes share one
 * previous-point index, so two spawns in a row, of any sizes, never use the same point.
 */
using UnityEngine;

namespace SpaceShooter
{
    public class AsteroidsSpawner : MonoBehaviour
    {
        [SerializeField]
        private EnemyAsteroidsPoolManager asteroidsSmallPM;

        [SerializeField]
        private EnemyAsteroidsPoolManager asteroidsMediumPM;

        [SerializeField]
        private EnemyAsteroidsPoolManager asteroidsLargePM;

        private float _timeForAsteroidSmall;
        private float _timeForAsteroidMedium;
        private float _timeForAsteroidLarge;
        private int _screenCornerIndex;
        /// <summary>
        /// Starts at 0, so the first spawn of any size never uses the first screen point.
        /// </summary>
        private int _screenCornerIndexPrevious;

        public void HandleAsteroidSmallSpawn()
        {
            // The check runs before the timer grows: with a spawn time of 2 and 0.5 s frames, the
            // timer reads 0, 0.5, 1, 1.5 and 2 on the first five calls, and the sixth call spawns.
            if (_timeForAsteroidSmall > Constants.ASTEROID_S_SPAWN_TIME)
            {
                // get random screen corner
                _screenCornerIndex = Random.Range(0, Constants.SCREEN_POINTS.Count);
                // if corner is the same as previous one generate new random corner
                while (_screenCornerIndexPrevious == _screenCornerIndex)
                {
                    // The redraw only ends once a different index comes up, which needs at least
                    // two screen points.
                    _screenCornerIndex = Random.Range(0, Constants.SCREEN_POINTS.Count);
                }
                asteroidsSmallPM.ActivateRandomAsteroid(Constants.SCREEN_POINTS[_screenCornerIndex]);
                _screenCornerIndexPrevious = _screenCornerIndex;
                _timeForAsteroidSmall = 0f;
            }

            _timeForAsteroidSmall += Time.deltaTime;
        }

        public void HandleAsteroidMediumSpawn()
        {
            if (_timeForAsteroidMedium > Constants.ASTEROID_M_SPAWN_TIME)
            {
                // get random screen corner
                _screenCornerIndex = Random.Range(0, Constants.SCREEN_POINTS.Count);
                // if corner is the same as previous one generate new random corner
                while (_screenCornerIndexPrevious == _screenCornerIndex)
                {
                    _screenCornerIndex = Random.Range(0, Constants.SCREEN_POINTS.Count);
                }
                asteroidsMediumPM.ActivateRandomAsteroid(Constants.SCREEN_POINTS[_screenCornerIndex]);
                _screenCornerIndexPrevious = _screenCornerIndex;
                _timeForAsteroidMedium = 0f;
            }
            _timeForAsteroidMedium += Time.deltaTime;
        }

        public void HandleAsteroidLargeSpawn()
        {
            if (_timeForAsteroidLarge > Constants.ASTEROID_L_SPAWN_TIME)
            {
                // get random screen corner
                _screenCornerIndex = Random.Range(0, Constants.SCREEN_POINTS.Count);
                // if corner is the same as previous one generate new random corner
                while (_screenCornerIndexPrevious == _screenCornerIndex)
                {
                    _screenCornerIndex = Random.Range(0, Constants.SCREEN_POINTS.Count);
                }
                asteroidsLargePM.ActivateRandomAsteroid(Constants.SCREEN_POINTS[_screenCornerIndex]);
                _screenCornerIndexPrevious = _screenCornerIndex;
                _timeForAsteroidLarge = 0f;
            }
            _timeForAsteroidLarge += Time.deltaTime;
        }

        // Reset timing when next action is executed.
        public void ResetAsteroidsSpawningTime()
        {
            // Zeroing the timers makes every size wait a full interval again; the shared
            // previous-point index is kept.
            _timeForAsteroidSmall = 0f;
            _timeForAsteroidMedium = 0f;
            _timeForAsteroidLarge = 0f;
        }
    }
}
