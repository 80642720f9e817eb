/*
 * On each enable the object resets to its Awake scale and tweens linearly to _target while
 * shrinking to a uniform 0.3, over a fly time chosen by the serialized asteroid size. FixedUpdate
 * spins it, with the direction alternating between enables, and disabling kills its tweens.
 */
using DG.Tweening;
using UnityEngine;
namespace SpaceShooter{
    public class BlackHoleCenterMover : MonoBehaviour{

        [SerializeField] private Enums.AsteroidSize asteroidSize;

        private Vector3 _initialScale;
        private Vector2 _target;
        private float _flytime;
        private bool _even;
        
        void Awake() {
            _initialScale = transform.localScale;
        }

        private void OnEnable() {
            SelectFlytime();
            transform.localScale = new Vector3(_initialScale.x * 1f, _initialScale.y * 1f, _initialScale.z * 1f);
            // _target is never assigned here, so it stays (0,0) and the object heads to the world
            // origin with z at 0.
            transform.DOMove(_target, _flytime).SetEase(Ease.Linear);
            transform.DOScale(0.3f, _flytime).SetEase(Ease.Linear);
            // The flag is flipped after use, so the first enable spins +0.5° per physics step and
            // the next spins -0.5°.
            _even = !_even;
        }

        private void OnDisable() {
            SelectFlytime();
            transform.DOKill();
        }

        void FixedUpdate() {
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z + (_even ? 0.5f : -0.5f));
        }

        private void SelectFlytime() {
            // A size outside the three cases leaves _flytime unchanged, which is 0 before any
            // match.
            switch (asteroidSize) {
                case Enums.AsteroidSize.SMALL : { 
                    _flytime = Constants.ASTEROID_SMALL_FLYTIME;    
                    break; 
                }
                case Enums.AsteroidSize.MEDIUM : {
                    _flytime = Constants.ASTEROID_MEDIUM_FLYTIME;    
                    break; 
                }
                case Enums.AsteroidSize.LARGE : {
                    _flytime = Constants.ASTEROID_LARGE_FLYTIME;    
                    break; 
                }
            }
        }
    }
}
