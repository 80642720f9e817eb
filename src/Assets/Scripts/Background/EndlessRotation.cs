/*
 * Spins the sprite about z at speed degrees per second, only while a camera can see it. Becoming
 * visible stops any earlier rotation coroutine and starts a new one, so only one runs. Becoming
 * invisible lets the running loop end at its next check.
 */
using UnityEngine;
using System.Collections;

namespace Platformer.Background
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class EndlessRotation : MonoBehaviour
    {
        #region Fields      
        [SerializeField]
        private float speed = 25f;

        private bool isActive;
        #endregion
        #region HERO

        private void OnBecameInvisible()
        {
            isActive = false;
        }

        private void OnBecameVisible()
        {
            isActive = true;
            StopAllCoroutines();
            StartCoroutine(RotationAction());
        }
        #endregion
        #region Logic
        private IEnumerator RotationAction()
        {
            while (isActive)
            {
                transform.Rotate(Vector3.forward * (Time.deltaTime * speed));
                yield return null;
            }
        }
        #endregion
    }
}
