/*
 * Handles the attack side of the shark boss. On enable the shark flies in from x = 12 to
 * targetPosX at the spawn point's height, and it reports ready only after that tween, plus an
 * optional second tween to an x set through SetXPos. While ready, each fixed step fires a
 * three-shot volley whenever the accumulated time passes the fire rate. It also glides toward
 * random heights between the screen edges while x stays fixed. The wreck behaviour reads
 * GetIsReadyToAttack to ignore contacts during the entry.
 */
using UnityEngine;
using DG.Tweening;

namespace SpaceFly.Enemies.Shark
{
    public class SharkAttackBehaviour : MonoBehaviour, IAttackBehaviour
    {
        [SerializeField]
        private Transform arrowSpawn;
        [SerializeField]
        private ParticleSystem flash;

        [SerializeField]
        float targetPosX = 7.5f;

        float startPosX = 10f;

        Transform spaceShip;
        Rigidbody2D _rigidBody2D;
        float _fireRate;
        float _movementSpeed;
        float _timeForShoot;
        bool _isReadyToAttack;

        /// <summary>
        /// Zero means no override; any other value makes the next entry move on to that x before
        /// attacking.
        /// </summary>
        float newPosX = 0;
        float newGeneratedYPos;

        public void AttackAwake(float fireRate, float movementSpeed)
        {
            _rigidBody2D = GetComponent<Rigidbody2D>(); //cache
            _fireRate = fireRate;
            _movementSpeed = movementSpeed;
        }

        public void AttackOnEnable()
        {
            AudioController.PlaySound(Random.value <= .5f ? "prilet_korablya_protivnica" : "zvuk_proletaushego_korablya_random", AudioController.StreamGroup.FX, 0.85f);
            transform.position = new Vector2(startPosX+2f, 0);

            _isReadyToAttack = false;
            // Only this transform's y is used, as the entry height and in the second entry tween.
            spaceShip = AsteroidPool.Inst.objAsterSpawPoint.transform;

            _rigidBody2D.DOMove(new Vector2(targetPosX, spaceShip.position.y), 1f).OnComplete(SetIsReadyToAttackTrue);
        }

        public void AttackOnDisable()
        {
            // Kills the body's tweens so that a pending entry OnComplete cannot set the ready flag
            // after the shark is disabled.
            _rigidBody2D.DOKill();
        }

        public void AttackFixedUpdate()
        {
            if (_isReadyToAttack)
            {
                if (_timeForShoot > _fireRate)
                {
                    ShootBubble();
                    // Invoke finds the method by its name string, so renaming ShootBubble breaks
                    // these delayed shots; the volley fires at 0, 0.15 and 0.3 seconds.
                    Invoke("ShootBubble", 0.15f);
                    Invoke("ShootBubble", 0.3f);
                    _timeForShoot = 0f;
                }
                FollowSpaceShipPosition();
                _timeForShoot += Time.fixedDeltaTime;
            }
        }
        public bool GetIsReadyToAttack()
        {
            return _isReadyToAttack;
        }

        //-------Methods-------

        //---Attack-section---

        public void SetXPos(float x)
        {
            newPosX = x;
        }
        void SetIsReadyToAttackTrue()
        {
            if (newPosX != 0)
            {
                _rigidBody2D.DOMove(new Vector2(newPosX, spaceShip.position.y), 1f).OnComplete(() => _isReadyToAttack = true);
                // Stored at once so that, once ready, FollowSpaceShipPosition pins x to the new
                // column.
                targetPosX = newPosX;
            }
            else
            {
                _isReadyToAttack = true;
            }
            
            newGeneratedYPos = GenerateNewYPosition();
        }
        void ShootBubble()
        {
            AudioController.PlaySound("vistrel_protivnic", AudioController.StreamGroup.FX, 0.75f);
            flash.Play();

            EnemyArrowsPoolManager.Instance.ActivateArrow(arrowSpawn.position);
        }
        void FollowSpaceShipPosition()
        {
            Vector3 targetPosition = transform.position;
            targetPosition.y = newGeneratedYPos;
            // The step is limited to speed times the fixed step, for example 3 units per second at
            // the speed 3 that SharkController passes in; the next line then pins x back to
            // targetPosX.
            transform.position = Vector2.MoveTowards(transform.position, targetPosition, Time.fixedDeltaTime * _movementSpeed);
            transform.position = new Vector2(targetPosX, transform.position.y);

            // Within 0.05 units of the target height, a fresh height is picked, so the vertical
            // patrol never stops.
            if (Vector2.Distance(transform.position, targetPosition) < 0.05f)
            {
                newGeneratedYPos = GenerateNewYPosition();
            }
        }
        float GenerateNewYPosition()
        {
            return Random.Range(GetScreen.bottom, GetScreen.top);
        }

        public void AttackStart()
        {
        }
    }
}
