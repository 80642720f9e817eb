/*
 * Owns one instance of the bullet prefab and forwards firing calls to its BulletsParticleControll.
 * InitBullets must run first: it creates the instance under the spawn point and sets its damage.
 * ActivateSingle and DeactivateDefault swallow any exception, so they do nothing before
 * InitBullets. ActivateDefault does not catch. GetDuration falls back to 0.3 s when there is no
 * controller.
 */
using UnityEngine;
namespace Platformer.Attack
{
    public class ShotsController : MonoBehaviour
    {
        [SerializeField] protected GameObject prefabBullets = null;
        [SerializeField] protected Transform bulletsSpawn = null;

        protected BulletsParticleControll bulletControll;

        public void ActivateSingle(float angle, bool facingRight = false)
        {
            try
            {
                bulletControll.SingleActivate(angle, facingRight);
            }
            catch
            {
            }
        }

        public void ActivateDefault(float angle, bool facingRight = false)
        {
            bulletControll.Activate(angle, facingRight);
        }

        public void DeactivateDefault()
        {
            try
            {
                bulletControll.Deactivate();
            }
            catch
            {
            }
        }

        public void InitBullets(float damage)
        {
            var bullets = Instantiate(prefabBullets);
            // SetParent with false keeps the local transform, and position is then zeroed so the
            // bullets sit exactly on the spawn point.
            bullets.transform.SetParent(bulletsSpawn, false);
            bullets.transform.localPosition = Vector3.zero;
            bulletControll = bullets.GetComponent<BulletsParticleControll>();
            bulletControll.Init(damage);
        }

        public float GetDuration()
        {
            try
            {
                return bulletControll.Duration;
            }
            catch
            {
                // Fallback duration used when there is no bullet controller, such as before
                // InitBullets.
                return 0.3f;
            }
        }
    }
}
