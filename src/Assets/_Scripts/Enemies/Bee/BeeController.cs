/*
 * Bee enemy that fills the EnemyShip hooks with its BeeAttackBehaviour and BeeWreckBehaviour
 * components and forwards Unity lifecycle events to them. Awake wires the behaviours before
 * passing them a fire rate of 6, a path speed of 0.14 and health of 2. Start lets them cache the
 * pool manager. Enable, disable and trigger events go to the matching behaviour. FixedUpdate only
 * steps the Parent3dModelRotator component, and the attack fixed-update hook does nothing for
 * bees.
 */
using UnityEngine;

namespace SpaceFly.Enemies.Bee
{
    public class BeeController : EnemyShip
    {
        public ParticleSystem flame;

        private Parent3dModelRotator _parentModel3D;
        
        private void Awake()
        {
            // The behaviours must be set before the Perform calls below, which forward to them.
            SetAttackBehaviour(GetComponent<BeeAttackBehaviour>());
            SetWreckBehaviour(GetComponent<BeeWreckBehaviour>());

            PerformAttackAwake(6f, 0.14f);
            PerformWreckAwake(2f);
        }

        private void Start()
        {
            PerformAttackStart();
            PerformWreckStart();
            // Cached in Start, so FixedUpdate relies on this component sitting on the same object.
            _parentModel3D = GetComponent<Parent3dModelRotator>();
        }

        private void OnEnable()
        {
            PerformAttackOnEnable();
            
            PerformWreckOnEnable();
        }

        private void OnDisable()
        {
            PerformAttackOnDisable();
        }

        private void FixedUpdate()
        {
            _parentModel3D.PerformFixedUpdateLogic();
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            PerformWreckOnTriggerEnter2D(other);
        }

        public void SetFlameColor(Color32 color)
        {
            // Tints the flame particles through the ParticleSystem startColor property.
            flame.startColor = color;
        }
        
        protected override void PerformAttackAwake(float fireRate, float movementSpeed)
        {
            attackBehaviour.AttackAwake(fireRate, movementSpeed);
        }

        protected override void PerformAttackOnEnable()
        {
            attackBehaviour.AttackOnEnable();
        }

        protected override void PerformAttackOnDisable()
        {
            attackBehaviour.AttackOnDisable();
        }

        protected override void PerformAttackStart()
        {
            attackBehaviour.AttackStart();
        }

        protected override void PerformWreckAwake(float health)
        {
            wreckBehavior.WreckAwake(health);
        }

        protected override void PerformWreckStart()
        {
            wreckBehavior.WreckStart();
        }

        protected override void PerformWreckOnEnable()
        {
            wreckBehavior.WreckOnEnable();
        }

        protected override void PerformWreckOnTriggerEnter2D(Collider2D other)
        {
            wreckBehavior.WreckOnTriggerEnter2D(other);
        }

        protected override void PerformAttackFixedUpdate()
        {
        }
    }
}
