/*
 * Base for turrets the player can control. InitTurret takes the attack joystick from the player,
 * routing its angle to the turret head and its fire input to the bullet emitter, and
 * SetDefaultParams gives control back. Firing has two modes. While the joystick is held,
 * ArrowAttack starts bullets and ArrowAttackStop stops them. After a subclass calls
 * ActivateBullets, Update keeps bullets firing every frame and releasing the joystick no longer
 * stops them.
 */
using UnityEngine;
using Platformer.Attack;

namespace Platformer.LevelLogic
{
    public abstract class TurretCore : MonoBehaviour, IAttackHandler
    {
        [Header("Turret")]
        [SerializeField] protected Transform turretHead = null;
        [SerializeField] protected BulletsParticleControll bullets = null;
        [SerializeField] protected float bulletsDamage = 10f;
        [SerializeField] protected float halfAngleAttack = 60f;
        [SerializeField] protected ConstraintCoord headAngleLimits = new ConstraintCoord(-80f, 80f);

        protected bool isTurretActive;
        protected bool isBulletsActivated;

        protected virtual void Awake()
        {
            // Runs in Awake, before any InitTurret call, so the emitter already has its damage
            // value when the turret first fires.
            if (bullets)
                bullets.Init(bulletsDamage);
        }

        private void Update()
        {
            // In auto-fire mode bullets are activated again every frame.
            if (isTurretActive && isBulletsActivated)
                bullets.Activate();
        }

        public virtual void InitTurret()
        {
            isTurretActive = true;
            isBulletsActivated = false;

            if (bullets)
                bullets.InitSoundSource();

            PlatformerUI.Instance.SetAttackHandler(this);
            PlatformerUI.Instance.attackJoystick.SetHalfAngleAttack(halfAngleAttack);
        }

        // the joystick's angle is negative upward
        protected virtual float CalculateAngle(float inputAngle)
        {
            // Example: an input of -30 becomes 30 before headAngleLimits is applied.
            return headAngleLimits.Clamp(-inputAngle);
        }

        protected void SetDefaultParams()
        {
            isTurretActive = false;
            isBulletsActivated = false;

            if (bullets)
                bullets.Deactivate();

            PlatformerUI.Instance.attackJoystick.SetDefaultAngleAttack();
            // Gives the attack joystick back to the player; this is the counterpart of InitTurret.
            PlatformerUI.Instance.SetAttackHandlerPlayer(true);
        }

        protected void ActivateBullets()
        {
            isBulletsActivated = true;
        }

        #region IAttackHandler
        public void StartAttack()
        {
        }

        public bool ArrowAttack(float angle, float xDirection, bool shoot)
        {
            // Returns false while inactive, so the turret does not consume the input.
            if (!isTurretActive)
                return false;

            // Rotates only about z in local space, so the head angle is relative to the turret
            // body.
            turretHead.localEulerAngles = Vector3.forward * CalculateAngle(angle);

            // In auto-fire mode Update already drives the bullets, so this path only starts manual
            // fire.
            if (shoot && !isBulletsActivated)
                bullets.Activate();

            return true;
        }

        public void ArrowAttackStop()
        {
            // Auto-fire keeps shooting after the joystick is released.
            if (isTurretActive && !isBulletsActivated)
                bullets.Deactivate();
        }
        #endregion
    }
}
