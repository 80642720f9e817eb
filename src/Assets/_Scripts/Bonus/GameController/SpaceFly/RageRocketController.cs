/*
 * Fires one rage rocket in one of two modes chosen by rocketsAttackType. In WAVE mode,
 * ActivateWave resets the rocket at the spawn point and tweens its Rigidbody2D to a random nearby
 * point. On completion, ActivateRageRocket starts a sine-wave flight that Update advances each
 * frame. In LINEAR mode, ActivateLinear places and aims the rocket, and Update moves it in a
 * straight line. Both modes schedule DeactivateRageRocket after 4 seconds. A hit on an asteroid or
 * enemy ship disables the rocket sooner, and OnDisable cancels the pending timer and resets wave
 * state so the object can be reused.
 */
using DG.Tweening;
using UnityEngine;

namespace SpaceFly
{
    public class RageRocketController : MonoBehaviour
    {
        [SerializeField] private Enums.RocketsAttackType rocketsAttackType;
        [SerializeField] private Transform spawn;
        /// <summary>
        /// Half-widths of the random box around the spawn point where a wave rocket settles before
        /// starting its wave.
        /// </summary>
        [SerializeField] private float xOffset, yOffset;

        private Rigidbody2D _rigidBody2D;

        /// <summary>
        /// Start point of the wave; its y is the centre line the sine oscillates around.
        /// </summary>
        private Vector2 _originPosition;
        private Quaternion _originRotation;

        private Vector2 _previousPosition;

        private float _x;
        private float _y;
        /// <summary>
        /// Horizontal wave speed in units per second, rolled between 18 and 24 on each
        /// ActivateWave.
        /// </summary>
        private float _deltaX;

        private float _k1;
        private float _k2;

        private bool _isActivated;

        private Vector2 linearDirection; 

        private bool disabledOnce;

        private void Awake()
        {
            // Deactivates the object on its first Awake, so the rocket stays hidden until an
            // Activate method turns it on.
            if (!disabledOnce)
            {
                disabledOnce = true;
                gameObject.SetActive(false);
            }
            // Only wave rockets need the rigidbody, which drives the entry tween, and the starting
            // rotation, which ActivateWave restores.
            if (rocketsAttackType == Enums.RocketsAttackType.WAVE)
            {
                _rigidBody2D = GetComponent<Rigidbody2D>();
                _originRotation = transform.rotation;
            }
        }

        private void OnDisable()
        {
            // Stops an entry tween still running, returns the rocket to the spawn point, hides the
            // first child, and stops wave motion so the next launch starts clean.
            if (rocketsAttackType == Enums.RocketsAttackType.WAVE)
            {
                _rigidBody2D.DOKill();
                transform.position = spawn.position;
                transform.GetChild(0).gameObject.SetActive(false);
                _isActivated = false;
            }
            // Without this, a timer left over from an earlier launch could switch off a rocket
            // that has been relaunched since.
            if (IsInvoking("DeactivateRageRocket"))
            {
                CancelInvoke("DeactivateRageRocket");
            }
        }

        private void Update()
        {
            if (rocketsAttackType == Enums.RocketsAttackType.WAVE)
            {
                if (_isActivated)
                {
                    _previousPosition = transform.position;

                    // y comes from the current x before the move: y = sin(x/3)*0.6 + origin y. The
                    // wave swings ±0.6 units and repeats every 6π (about 18.85) units of x.
                    _y = Mathf.Sin(transform.position.x / 3f) * 0.6f + _originPosition.y;
                    transform.position = new Vector2(_x, _y);

                    // The heading is the angle of this frame's step, so the rocket points along
                    // its path.
                    float AngleRad = Mathf.Atan2(transform.position.y - _previousPosition.y, transform.position.x - _previousPosition.x);
                    float AngleDeg = Mathf.Rad2Deg * AngleRad;

                    transform.rotation = Quaternion.Euler(0, 0, AngleDeg);
                    
                    _x += _deltaX * Time.deltaTime;
                }
            }
            else if (rocketsAttackType == Enums.RocketsAttackType.LINEAR)
            {
                // Moves 15 units per second along linearDirection in world space, whatever the
                // rocket's own rotation.
                transform.Translate(linearDirection * Time.deltaTime * 15, Space.World);
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.CompareTag("Asteroid") || other.CompareTag("EnemyShip"))
            {
                DeactivateRageRocket();
            }
        }

        public void ActivateWave()
        {
            Invoke("DeactivateRageRocket", 4);
            
            gameObject.SetActive(true);
            
            transform.position = spawn.position;
            transform.rotation = _originRotation;

            // Picks the settle point at random within ±xOffset and ±yOffset of the spawn point.
            _x = Random.Range(transform.position.x - xOffset, transform.position.x + xOffset);
            _y = Random.Range(transform.position.y - yOffset, transform.position.y + yOffset);

            _rigidBody2D.DOMove(new Vector2(_x, _y), 0.5f).OnComplete(delegate
            {
                ActivateRageRocket();
            });

            // Set straight after the 0.5 s tween starts, so it is ready before ActivateRageRocket
            // enables the wave.
            _deltaX = Random.Range(18f, 24f);
        }

        public void ActivateLinear(Vector2 spawnPosition, float angle)
        {
            Invoke("DeactivateRageRocket", 4);
            
            // The direction is Vector2.right turned through angle by Rotate, and the same angle
            // becomes the z rotation.
            linearDirection = Vector2.right.Rotate(angle);
            transform.position = spawnPosition;
            transform.eulerAngles = new Vector3(0, 0, angle);
            
            // Enabled last, after position and rotation are set, so the rocket does not appear at
            // a stale place.
            gameObject.SetActive(true);
        }

        private void ActivateRageRocket()
        {
            if (rocketsAttackType == Enums.RocketsAttackType.WAVE)
            {
                // The launch sound plays only if it is not already playing, so a volley of rockets
                // does not stack copies.
                if (!AudioController.IsSoundPlaying("ulet_raket_iz_osnovnogo_korablya"))
                {
                    AudioController.PlaySound("ulet_raket_iz_osnovnogo_korablya", AudioController.StreamGroup.FX, 1);
                }

                // Fixes the wave centre at the settle point the tween just reached.
                _originPosition = new Vector2(_x, _y);
                _isActivated = true;
                transform.GetChild(0).gameObject.SetActive(true);
                SpaceShooter.SmokePoolManager.Instance.ActivateSmoke(transform.position);
            }
        }

        private void DeactivateRageRocket()
        {
            switch (rocketsAttackType)
            {
                case Enums.RocketsAttackType.LINEAR:
                    break;
                case Enums.RocketsAttackType.WAVE:
                    break;
            }
            gameObject.SetActive(false);
        }
    }
}
