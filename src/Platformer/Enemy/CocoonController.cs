/*
 * Cocoon that reacts to its StatsSystem's death event. When it dies, it turns off its circle
 * colliders, swaps the alive animator's object for the death animator's object, triggers the death
 * animation and shakes the main camera at its position. Damage is accepted only while its mesh
 * renderer is visible, through the delegate given to StatsSystem.IsPossibilityDamage. While
 * enabled, it stays subscribed to the anger zone's OnEnter event, whose handler does nothing.
 */
using UnityEngine;

namespace Platformer.Enemy
{
    public class CocoonController : MonoBehaviour
    {
        [SerializeField]
        Animator aliveAnimator;
        [SerializeField]
        Animator deathAnimator;
        [SerializeField]
        AngerZoneController angerZoneController;
        [SerializeField]
        MeshRenderer meshRenderer;

        StatsSystem statsSystem;

        void OnEnable()
        {
            angerZoneController.OnEnter += AngerZoneController_OnEnter;
        }

        void OnDisable()
        {
            angerZoneController.OnEnter -= AngerZoneController_OnEnter;
        }

        void Awake()
        {
            statsSystem = GetComponent<StatsSystem>();
        }

        void Start()
        {
            // Subscribed in Start, after Awake has fetched statsSystem from the same object.
            statsSystem.OnDied += StatsSystem_OnDied;
            statsSystem.IsPossibilityDamage = IsPossibilityDamage;
        }

		void StatsSystem_OnDied (StatsSystem statsSystem)
		{
            foreach (var collider in GetComponents<CircleCollider2D>()) {
                collider.enabled = false;
            }

            aliveAnimator.gameObject.SetActive(false);
            deathAnimator.gameObject.SetActive(true);
            deathAnimator.SetTrigger("isDead");

            // The main camera must carry a CameraPlatformer component, or this call fails on
            // death.
            Camera.main.GetComponent<CameraPlatformer>().ShakeExplosion(transform.position, 1.5f);
        }

        void AngerZoneController_OnEnter()
        {
        }

        void ParentCleshSpawner_OnSpawn()
        {
            aliveAnimator.SetTrigger("spawn");
        }

        #region func
        public bool IsPossibilityDamage(Platformer.Attack.IUniqueAttack weaponEffect)
        {
            return meshRenderer.isVisible;
        }
        #endregion
    }
}
