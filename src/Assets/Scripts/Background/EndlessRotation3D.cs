/*
 * Rotates the transform about its local up axis at speed degrees per second every frame, whether
 * it is visible or not.
 */
using UnityEngine;

namespace Platformer.Background
{ 
    public class EndlessRotation3D : MonoBehaviour
    {
        #region Fields      
        [SerializeField]
        private float speed = 25f;
        #endregion

        #region HERO

        private void Update()
        {
            transform.Rotate(Vector3.up * (Time.deltaTime * speed));
        }
        #endregion
    }
}
