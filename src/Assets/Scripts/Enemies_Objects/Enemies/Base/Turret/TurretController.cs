/*
 * Turret controller that connects its IAttackBehaviour and IWreckBehaviour components to the
 * EnemyShip base and forwards Unity callbacks to them. Its first Start hides the object and still
 * wires the behaviours, with fire rate 4, speed 0.35 and uncapped health of 2 × (stage + 1).
 * Because OnEnable runs before Start, the first enable does nothing; later enables reset both
 * behaviours.
 */
using UnityEngine;
using SpaceFly.GameController;
using static SpaceFly.GameController.EnemiesModificationController;

namespace SpaceFly.Enemies.Turret
{
    public class TurretController : EnemyShip
    {

        Parent3dModelRotator parent3dModelRotator;
        bool disabledOnce;
        void Start()
        {
            if (!disabledOnce)
            {
                disabledOnce = true;
                // Start runs once per object, so this hide happens only once; execution continues
                // to the wiring below.
                gameObject.SetActive(false);
            }
            SetAttackBehaviour(GetComponent<IAttackBehaviour>());
            SetWreckBehaviour(GetComponent<IWreckBehaviour>());
            PerformAttackAwake(4f, 0.35f);
            PerformWreckAwake(GetHealthBasedUponLevel(GetCurrentStage()));
            parent3dModelRotator = GetComponent<Parent3dModelRotator>();
        }

        float GetHealthBasedUponLevel(EnemiesModification stage)
        {
            // Example: a stage value of 3 gives 2 * 4 = 8 health before any shield bonus.
            return 2 * ((int)stage + 1);
        }

        EnemiesModification GetCurrentStage()
        {
            return SpaceFlyController.instance ? SpaceFlyController.instance.GetDifficultyLevel() : EnemiesModification.STAGE1;
        }

        void OnEnable()
        {
            // Skips the very first enable, which comes before Start and therefore before the
            // behaviours are wired.
            if(disabledOnce)
            {
                PerformAttackOnEnable();
                PerformWreckOnEnable();
            }
        }

        void FixedUpdate()
        {
            PerformAttackFixedUpdate();
            parent3dModelRotator.PerformFixedUpdateLogic();
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            PerformWreckOnTriggerEnter2D(other);
        }

        #region Abstract Methods

        protected override void PerformAttackAwake(float fireRate, float movementSpeed)
        {
            attackBehaviour.AttackAwake(fireRate, movementSpeed);
        }

        protected override void PerformAttackOnEnable()
        {
            attackBehaviour.AttackOnEnable();
        }

        protected override void PerformAttackFixedUpdate()
        {
            attackBehaviour.AttackFixedUpdate();
        }

        protected override void PerformWreckAwake(float health)
        {
            wreckBehavior.WreckAwake(health);
        }

        protected override void PerformWreckOnEnable()
        {
            wreckBehavior.WreckOnEnable();
        }

        protected override void PerformWreckOnTriggerEnter2D(Collider2D other)
        {
            wreckBehavior.WreckOnTriggerEnter2D(other);
        }

        protected override void PerformAttackStart()
        {
        }

        /// <summary>
        /// Left empty, so disabling the turret is not forwarded to the attack behaviour.
        /// </summary>
        protected override void PerformAttackOnDisable()
        {
        }

        protected override void PerformWreckStart()
        {
        }
        #endregion
    }
}
