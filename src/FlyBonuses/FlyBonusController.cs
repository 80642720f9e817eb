/*
 * A pooled bonus that slides left at a speed set in the inspector and hides itself once it passes
 * deactivationPositionX. On touching a Station or Saver it plays a sound and applies the effect
 * for its bonus type. The effect is a ship heal, one more double-fire charge, or the ship's
 * shield. The bonus then deactivates.
 */
using Platformer;

using UnityEngine;

namespace SpaceFly.Bonuses
{

    [RequireComponent(typeof(Rigidbody2D))]
    public class FlyBonusController : MonoBehaviour, IElementInPool, INowAliveHandler
    {
        [SerializeField] private float movementSpeed;
        [SerializeField] private Enums.FlyBonusType flyBonusType;

        /// <summary>
        /// The world x below which the bonus is hidden. It is set per prefab, unlike the crystal's
        /// fixed -10.
        /// </summary>
        [SerializeField] private float deactivationPositionX;

        private Rigidbody2D rigidbody2D;

        private void Awake()
        {
            rigidbody2D = GetComponent<Rigidbody2D>();
            // Hidden until the pool calls Activate.
            gameObject.SetActive(false);
        }

        private void FixedUpdate()
        {
            // Always moves straight left. For example, a speed of 5 at a 0.02 s step moves it 0.1
            // units per step.
            rigidbody2D.MovePosition(rigidbody2D.position + Vector2.left * Time.fixedDeltaTime * movementSpeed);

            if (rigidbody2D.position.x < deactivationPositionX)
            {
                Deactivate();
            }
        }

        public void OnTriggerEnter2D(Collider2D other)
        {
            if (other.tag == "Station" || other.tag == "Saver")
            {
                AudioController.PlaySound("bonusDisappear", AudioController.StreamGroup.FX);
                // Bonus types without a case still play the sound and deactivate, with no effect.
                switch (flyBonusType)
                {
                    case Enums.FlyBonusType.FIRST_AID_KIT:
                        SpaceShipController.Instance.AddHealth();
                        break;
                    case Enums.FlyBonusType.DOUBLE_FIRE:
                        // Read-increment-write on the double-fire count, skipped when there is no
                        // SpaceFlyController.
                        var controller = GameController.SpaceFlyController.instance;
                        if (controller)
                        {
                            int value = controller.GetDoubleFireBonusCount();
                            controller.SetDoubleFireBonusesCount(value + 1);
                        }
                        break;
                    case Enums.FlyBonusType.SHIELD:
                        SpaceShipController.Instance.ActivateShield();
                        break;
                    default:
                        break;
                }
                Deactivate();
            }
        }

        public void Activate(Vector3 spawnPosition, bool isAgression = false)
        {
            transform.position = spawnPosition;
            gameObject.SetActive(true);
            AudioController.PlaySound("bonusAppear", AudioController.StreamGroup.FX);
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
            // The bonus type's name serves as the pool identifier, so each bonus type reports a
            // different value.
            return flyBonusType.ToString();
        }
        
        /// <summary>
        /// This bonus takes no extra parameters, so the argument is ignored.
        /// </summary>
        public void SetSpecificParams(object component)
        {
            
        }

        public bool IsNowAlive()
        {
            return gameObject.activeSelf;
        }
    }
}
