using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace SpaceFly.Enemies
{
    /// <summary>
    /// Rotates the child model according to the ship type. PerformFixedUpdateLogic uses
    /// fixedDeltaTime, so it is expected to run in the fixed step.
    /// </summary>
    public class Parent3dModelRotator : MonoBehaviour
    {
        [SerializeField]
        private Enums.EnemyShipType enemyShipType;
        [SerializeField]
        [Header("Not works with swirling mode")]
        private float tilt;

        /// <summary>
        /// This is set only for SHARK and read only in the SHARK branch. For other types it stays
        /// null.
        /// </summary>
        private IAttackBehaviour attackBehaviour;

        public GameObject model;
        
        private float prevPosY;
        private float displacementY;
        private bool isOnce;

        private void Awake()
        {
            // If type is shark than get the IAttackBehaviour attached on same object as shark
            if (enemyShipType == Enums.EnemyShipType.SHARK)
            {
                attackBehaviour = GetComponent<IAttackBehaviour>();
            }
        }

        private void Start()
        {
            // This is the starting reference height for the first displacement.
            prevPosY = transform.position.y;
        }
        
        public void PerformFixedUpdateLogic()
        {
            switch (enemyShipType)
            {
                case Enums.EnemyShipType.SHARK:
                    // If ready then tilt up and down depending if go up or down
                    // Comparing level of previous fixed frame and current fixed frame to determined displacement
                    if (attackBehaviour.GetIsReadyToAttack())
                    {
                        // prevPosY is updated only while the shark is ready, so the first step
                        // after a wait covers the whole gap. Rotate adds up each step: 0.1
                        // displacement × tilt 30 × 0.02 gives 0.06 degrees.
                        displacementY = transform.position.y - prevPosY;
                        model.transform.Rotate(Vector3.forward, displacementY * tilt * Time.fixedDeltaTime);
                        prevPosY = transform.position.y;
                    }
                    break;
                case Enums.EnemyShipType.SPACE_SHIP:
                    // If spaceShip then similar as shark don't use rigidbody, this is actually same also as bomber
                    ControllSpaceShipRotation();
                    break;
                case Enums.EnemyShipType.BOMBER:
                    // If bomber then do nothing because rotation works like spaceShip
                    // only when speed increases it starts tilts down like aircraft
                    break;
                case Enums.EnemyShipType.SWIRLING:
                    // If swirling then do pointless rotate the model around forward
                    model.transform.Rotate(Vector3.forward, 200f * Time.fixedDeltaTime);
                    break;
            }
        }

        private void ControllSpaceShipRotation()
        {
            // Displacement bands: 0.15 or more flips up; above 0.01 tilts up; within ±0.01 levels
            // out; down to -0.15 tilts down; -0.15 or less flips down. The -0.1 test is reached
            // only below -0.15, because the branch before it takes -0.1 to -0.15.
            displacementY = transform.position.y - prevPosY;

            // If displacement big than value than start do sideflip without crossing the if if not already doing otherwise flip twice
            // because will re-enter this frame
            // If we move down or up slowly then just tilt down up and back to center
            if (displacementY >= 0.15f)
            {
                // isOnce is shared with the tilt tween. While a flip or a tween is running, new
                // tilts and flips are ignored.
                if (!isOnce)
                {
                    isOnce = true;
                    StartCoroutine(DoSideflip(true));
                }
            }
            else if (displacementY > 0.01f && displacementY < 0.15f)
            {
                ChangeModelZRotation(tilt, 0.1f);
            }
            else if (displacementY >= -0.01f && displacementY <= 0.01f)
            {
                ChangeModelZRotation(0f, 0.1f);
            }
            else if (displacementY < -0.01f && displacementY > -0.15f)
            {
                ChangeModelZRotation(-tilt, 0.15f);
            }
            else if (displacementY <= -0.1f && !isOnce)
            {
                isOnce = true;
                StartCoroutine(DoSideflip(false));
            }

            // Have some buffer zone, to reduce glitchy turning from straight up or down with some minimal slow_down/up
            prevPosY = transform.position.y;
        }

        private IEnumerator DoSideflip(bool isMovingUp)
        {
            // If is going up or down do full rotation while going up or down
            if (isMovingUp)
            {
                // There are 19 steps of 18 degrees, one per rendered frame, so z goes from -72 to
                // 252. The next tween then turns the model back.
                for (var i = 1; i < 20; ++i)
                {
                    model.transform.rotation = Quaternion.Euler(0f, 90f, -90f + 18 * i);
                    yield return null;
                }
            }
            else
            {
                for (int i = 1; i < 20; ++i)
                {
                    model.transform.rotation = Quaternion.Euler(0f, 90f, -90f - 18 * i);
                    yield return null;
                }
            }

            // Releasing isOnce here allows tilts and flips again.
            isOnce = false;
        }

        // With use of DoTween makes animation smooth
        private void ChangeModelZRotation(float angle, float time)
        {
            if (!isOnce)
            {
                isOnce = true;
                // The rest pose is (0, 90, -90), and a tilt adds only to z. isOnce is cleared when
                // the tween completes.
                model.transform.DORotate(new Vector3(0f, 90f, -90f + angle), time).OnComplete(ResetIsOnce);
            }
        }

        private void ResetIsOnce()
        {
            isOnce = false;
        }
    }
}
