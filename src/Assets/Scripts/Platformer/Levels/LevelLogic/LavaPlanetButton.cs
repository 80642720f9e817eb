/*
 * A button that falls when the player touches it and fires OnPressed when it lands on ground. The
 * first player collision makes its rigidbody dynamic and starts a coroutine that lets it fall but
 * not rise, and turns an optional element. Ground contact then stops everything and makes the body
 * kinematic. If a look-at target is set, the camera looks at it first and the event fires in the
 * camera's callback. The component then removes itself, so the button triggers only once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Platformer.LevelLogic
{
    [RequireComponent(typeof(Rigidbody2D))]
    public class LavaPlanetButton : MonoBehaviour
    {
        [SerializeField]
        Transform rotationElement;
        [SerializeField]
        Transform lookAtTarget;
        [SerializeField]
        private AudioClip buttonDownSound;

        public UnityEvent OnPressed;

        private bool isActive;

        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (isActive)
            {
                if (collision.gameObject.tag == "Ground")
                {
                    // Clearing isActive also ends the coroutine's loop, and StopAllCoroutines ends
                    // it at once.
                    isActive = false;
                    GetComponent<Rigidbody2D>().isKinematic = true;
                    this.StopAllCoroutines();

                    if (lookAtTarget)
                    {
                        // The camera look lasts 2 seconds. The event fires in one callback, and
                        // the component is destroyed in the other.
                        Camera.main.GetComponent<CameraPlatformer>().LookAtTarget(lookAtTarget, 2, ActionInvoke, () => Destroy(this), 0);
                    }
                    else
                    {
                        ActionInvoke();
                        // Destroy(this) removes only this component, so the button object stays in
                        // the scene.
                        Destroy(this);
                    }
                }
            }
            else
            {
                if (collision.gameObject.tag == "Player")
                {
                    isActive = true;

                    var rb = GetComponent<Rigidbody2D>();
                    // The coroutine starts before the body becomes dynamic, and its first pass
                    // runs straight away.
                    StartCoroutine(RotationElement(rb));
                    rb.isKinematic = false;
                    AudioPlatformer.Instance.PlaySoundShort(buttonDownSound);
                }
            }
        }

        void ActionInvoke()
        {
            if (OnPressed != null)
            {
                this.OnPressed.Invoke();
            }
        }

        IEnumerator RotationElement(Rigidbody2D rigidbody2D)
        {
            // Unity's implicit bool for an object is false when the rotation element is unassigned
            // or destroyed.
            var isRotateTran = (bool)rotationElement;

            while (isActive)
            {
                if (rigidbody2D.velocity.y < 0)
                {
                    // Gravity scale is set to 1 only once the button is already moving down.
                    // Without a rotation element, the coroutine ends here because it has nothing
                    // left to do.
                    rigidbody2D.gravityScale = 1;

                    if (!isRotateTran)
                    {
                        yield break;
                    }
                }
                else if (rigidbody2D.velocity.y > 0)
                {
                    // Any upward velocity, such as a bounce from the push, is cancelled so the
                    // button only goes down.
                    rigidbody2D.velocity = Vector2.zero;
                }


                if (isRotateTran)
                {
                    // Turns the element 80 degrees per second while the button is active.
                    rotationElement.Rotate(Vector3.forward * (80 * Time.deltaTime));
                }

                yield return null;
            }
        }
    }
}
