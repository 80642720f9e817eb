/*
 * A pooled crystal pickup moved by physics. In CENTER_MOVEMENT mode it drifts left until the ship
 * comes within 5 units, then homes in on the ship. A LaserShell hit collects it: it rises,
 * deactivates, and adds one crystal to the shooter level controller. In SIDE_MOVEMENT mode the
 * crystal never moves itself and is collected on touching a Station or Saver, which credits
 * SpaceFlyController instead. In every mode it switches itself off once it passes x = -10.
 */
using Platformer;

using SpaceFly.GameController;

using UnityEngine;

using DG.Tweening;


namespace SpaceFly.Bonuses
{
    /// <summary>
    /// The required Rigidbody2D is what Awake caches and what all movement and position checks go
    /// through.
    /// </summary>
    [RequireComponent(typeof(Rigidbody2D))]
    public class CrystalController : MonoBehaviour, IElementInPool, INowAliveHandler
    {
        private Rigidbody2D rigidbody2D;
        /// <summary>
        /// Holds two kinds of value: the ship's position (a point) when near, or Vector2.left (a
        /// direction) otherwise. FixedUpdate reads it to match whichever IsNearPosition chose.
        /// </summary>
        private Vector2 targetCurrent;
        
        /// <summary>
        /// Blocks a second collection of the same crystal while its exit tween plays. Activate
        /// resets it so a reused crystal can be picked again.
        /// </summary>
        private bool isPicked;
        private float movementSpeed = 7f;
        /// <summary>
        /// Can be overwritten through SetSpecificParams. Activate does not reset it, so a reused
        /// crystal keeps its last mode.
        /// </summary>
        public Enums.SpaceCrystalBehaviourType spaceCrystalBehaviourType = Enums.SpaceCrystalBehaviourType.CENTER_MOVEMENT;
        
        private void Awake()
        {
            rigidbody2D = GetComponent<Rigidbody2D>();
            // Starts hidden so the crystal only appears through the pool's Activate.
            gameObject.SetActive(false);
        }

        private void FixedUpdate()
        {
            switch (spaceCrystalBehaviourType)
            {
                case Enums.SpaceCrystalBehaviourType.CENTER_MOVEMENT:
                {
                    if (!isPicked)
                    {
                        // IsNearPosition also writes targetCurrent, so it must run before either
                        // MovePosition branch reads that value.
                        if (IsNearPosition())
                        {
                            // Homes at 1.5 × 7 = 10.5 units per second. MoveTowards stops exactly
                            // on the ship's position rather than overshooting it.
                            rigidbody2D.MovePosition(Vector2.MoveTowards(rigidbody2D.position, targetCurrent,
                                Time.fixedDeltaTime * (1.5f * movementSpeed)));
                        }
                        else
                        {
                            // Here targetCurrent is Vector2.left, so the crystal drifts 7 units
                            // per second left. At a 0.02 s step that is 0.14 units per step.
                            rigidbody2D.MovePosition(rigidbody2D.position + targetCurrent * Time.fixedDeltaTime * movementSpeed);
                        }
                    }
                    // Once picked, or in SIDE_MOVEMENT mode, no motion is applied here.
                    break;
                }
                default:
                    break;
            }
            
            // deactivation rule
            if (rigidbody2D.position.x < -10f)
            {
                // Runs in every mode and even after pickup, so a crystal past x = -10 can be
                // hidden before its rise tween finishes.
                Debug.Log("Deactivate");
                Deactivate();
            }
        }

        private bool IsNearPosition()
        {
            if (SpaceShipController.Instance)
            {
                Vector2 position = SpaceShipController.Instance.transform.position;
                // Compares squared distance to avoid a square root: 25 means a 5-unit radius. For
                // example, the ship 3 right and 4 up gives 9 + 16 = 25, which counts as near.
                if ((position - rigidbody2D.position).sqrMagnitude <= 25)
                {
                    targetCurrent = position;
                    return true;
                }
            }

            // The fallback when there is no ship or it is too far; FixedUpdate treats it as a left
            // drift direction.
            targetCurrent = Vector2.left;
            return false;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            switch (spaceCrystalBehaviourType)
            {
                case Enums.SpaceCrystalBehaviourType.SIDE_MOVEMENT:
                {
                    if (other.CompareTag("Station") || other.CompareTag("Saver"))
                    {
                        if (!isPicked)
                        {
                            isPicked = true;
                            AudioController.PlaySound("crystal_disappear", AudioController.StreamGroup.FX);
                            if (SpaceFlyController.instance)
                            {
                                SpaceFlyController.instance.AddTotalCrystalsNumber(1);
                            }
                            Deactivate();
                        }
                    }
                    
                    break;
                }
                case Enums.SpaceCrystalBehaviourType.CENTER_MOVEMENT:
                {
                    if (other.CompareTag("LaserShell") && !isPicked)
                    {
                        isPicked = true;

                        AudioController.PlaySound("crystal_disappear", AudioController.StreamGroup.FX);
                        float showTime = 0.7f;
                        // Rises 1 unit over 0.7 + 0.2 = 0.9 s, then deactivates. Setting isPicked
                        // first stops FixedUpdate's MovePosition from competing with the tween.
                        transform.DOMoveY(transform.position.y + 1, showTime + 0.2f).OnComplete(Deactivate);

                        SpaceShooter.GameController.SpaceShooterLevelController.instance.AddTotalCrystalsNumber(1);
                    }
                    
                    break;
                }
                default:
                    break;
            }
        }

        /// <summary>
        /// Moves the crystal before activating it so it never shows at its old spot, and clears
        /// isPicked for reuse.
        /// </summary>
        public void Activate(Vector3 spawnPosition, bool isAgression = false)
        {
            transform.position = spawnPosition;
            gameObject.SetActive(true);
            isPicked = false;
            AudioController.PlaySound("crystal_appear", AudioController.StreamGroup.FX);
        }

        public void Deactivate()
        {
            gameObject.SetActive(false);
        }

        public GameObject GetInstance()
        {
            return this.gameObject;
        }
        public string GetDistinctive()
        {
            // Reports the same pool identifier for every crystal, whatever its movement mode.
            return Enums.FlyBonusType.Crystals.ToString();
        }
        public void SetSpecificParams(object type)
        {
            // Arguments of any other type are ignored, leaving the current mode.
            if (type is Enums.SpaceCrystalBehaviourType)
            {
                this.spaceCrystalBehaviourType = (Enums.SpaceCrystalBehaviourType)type;
            }
        }

        public bool IsNowAlive()
        {
            return this.gameObject.activeSelf;
        }
    }
}
