/*
 * Shark boss controller that plugs the IAttackBehaviour and IWreckBehaviour components on the same
 * object into the EnemyShip base and forwards Unity callbacks to them. On its first run, Awake
 * hides the object but still finishes the wiring, with fire rate 2, speed 3 and stage-based
 * health. OnDisable absorbs the disable that this hide causes. FixedUpdate also drives the
 * Parent3dModelRotator cached in Start.
 */
using UnityEngine;
using SpaceFly.GameController;
using static SpaceFly.GameController.EnemiesModificationController;

namespace SpaceFly.Enemies.Shark
{
    public class SharkController : EnemyShip
    {
        public ParticleSystem flame;
        Parent3dModelRotator _parentModel3D;
        /// <summary>
        /// Stays false until the first OnDisable, which it absorbs so that AttackOnDisable does not
        /// run for the initial hide in Awake.
        /// </summary>
        bool disabledOnce;

        void Awake()
        {
            if (!disabledOnce)
            {
                // Execution continues after this call, so the wiring below still happens while the
                // object is inactive.
                gameObject.SetActive(false);
            }
            SetAttackBehaviour(GetComponent<IAttackBehaviour>());
            SetWreckBehaviour(GetComponent<IWreckBehaviour>());
            PerformAttackAwake(2f, 3f);
            // Health is capped at 20: for a stage value of 4, 5 * 5 = 25 becomes 20.
            PerformWreckAwake(GetHealthBasedUponLevel(GetCurrentStage()) > 20 ? 20 : GetHealthBasedUponLevel(GetCurrentStage()));
        }

        float GetHealthBasedUponLevel(EnemiesModification stage)
        {
            // Uses (int)stage + 1, so a stage value of 0 gives 5 and a value of 2 gives 15.
            return 5 * ((int)stage + 1);
        }

        EnemiesModification GetCurrentStage()
        {
            // Falls back to STAGE1 when no SpaceFlyController instance exists.
            return SpaceFlyController.instance ? SpaceFlyController.instance.GetDifficultyLevel() : EnemiesModification.STAGE1;
        }

        void Start()
        {
            PerformAttackStart();
            _parentModel3D = GetComponent<Parent3dModelRotator>();
        }

        void OnEnable()
        {
            
            PerformAttackOnEnable();
            PerformWreckOnEnable();
        }

        void OnDisable()
        {
            if(!disabledOnce)
            {
                disabledOnce = true;
                return;
            }
            PerformAttackOnDisable();
        }

        void FixedUpdate()
        {
            PerformAttackFixedUpdate();
            // Relies on Start having run, since the rotator reference is cached there.
            _parentModel3D.PerformFixedUpdateLogic();
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            PerformWreckOnTriggerEnter2D(other);
        }

        public void SetFlameColor(Color32 color)
        {
            flame.startColor = color;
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

        protected override void PerformAttackOnDisable()
        {
            attackBehaviour.AttackOnDisable();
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

        protected override void PerformWreckStart()
        {
        }
        #endregion
    }
}
