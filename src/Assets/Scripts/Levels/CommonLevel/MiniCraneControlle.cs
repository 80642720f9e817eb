/*
 * Drives an animated mini crane by switching its animator's "IsEnabled" bool on after a random
 * delay and off when its room starts moving. A crane whose direction is Any switches itself on 1–5
 * s after Awake. Other cranes rely on the parent room's OnMoveAction. The visibility callbacks
 * pause the animator while the crane is off-screen.
 */
using UnityEngine;
using Platformer.UI;

namespace Platformer.LevelLogic
{
    [RequireComponent(typeof(Animator))]
    public class MiniCraneControlle : MonoBehaviour, IVisibleHandler
    {
        [SerializeField] private ParticleSystem eventParticle = null;
        [SerializeField] private SwipeController.SwipeDirection direction;

        private Animator animator;

        private void Awake()
        {
            animator = GetComponent<Animator>();

            if (direction == SwipeController.SwipeDirection.Any)
            {
                // Invoke by name reaches the parameterless SetEnabled overload, because Invoke
                // cannot pass an argument.
                Invoke("SetEnabled", Random.Range(1f, 5f));
            }

            // transform.parent must be set; if the parent has no WaterPlanetMoovableRoom, only the
            // Any timer can ever enable the crane.
            var waterPlanetMoovableRoom = transform.parent.GetComponent<WaterPlanetMoovableRoom>();
            if (waterPlanetMoovableRoom != null)
            {
                waterPlanetMoovableRoom.OnMoveAction += ToggleMiniCraneEnabled;
            }
        }

        private void SetEnabled()
        {
            SetEnabled(true);
        }
        private void SetEnabled(bool isEnabled)
        {
            animator.SetBool("IsEnabled", isEnabled);
        }

        public void EmitParticle()
        {
            if (eventParticle)
            {
                eventParticle.Play();
            }
        }        

        public void BecameInvisible()
        {
            animator.enabled = false;
        }

        public void BecameVisible()
        {
            animator.enabled = true;
        }

        /// <summary>
        /// The parameter shadows the field, so this.direction is the crane's own setting. A move in
        /// that direction re-enables the crane 2–4 s after the move ends; a move in any other
        /// direction disables it as soon as the move starts.
        /// </summary>
        private void ToggleMiniCraneEnabled(bool isEndMove, SwipeController.SwipeDirection direction)
        {
            if (direction == this.direction)
            {
                if (isEndMove)
                {
                    Invoke("SetEnabled", Random.Range(2f, 4f));
                }
            }
            else
            {
                if (!isEndMove)
                {
                    SetEnabled(false);
                }
            }
        }
    }
}
