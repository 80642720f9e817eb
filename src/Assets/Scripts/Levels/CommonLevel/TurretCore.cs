using UnityEngine;
using Platformer.Attack;

namespace Platformer.LevelLogic
{
    // The base of the turrets the player fires from (the ice and the water planet). InitTurret hands the attack joystick
    // to the turret: the head turns to the joystick's angle (CalculateAngle) and the bullets fire while the joystick is
    // held, or all the time after ActivateBullets. SetDefaultParams hands the joystick back to the player.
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
            if (bullets)
                bullets.Init(bulletsDamage);
        }

        // While the bullets are activated they are kept firing, as a held joystick keeps a weapon firing.
        private void Update()
        {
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

        // The joystick gives a negative angle upward (as for the player's weapon); the head turns the other way round.
        protected virtual float CalculateAngle(float inputAngle)
        {
            return headAngleLimits.Clamp(-inputAngle);
        }

        // Leaves the turret: the bullets stop and the attack joystick is the player's again.
        protected void SetDefaultParams()
        {
            isTurretActive = false;
            isBulletsActivated = false;

            if (bullets)
                bullets.Deactivate();

            PlatformerUI.Instance.attackJoystick.SetDefaultAngleAttack();
            PlatformerUI.Instance.SetAttackHandlerPlayer(true);
        }

        // The bullets fire without stopping until the turret is left; the joystick only aims.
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
            if (!isTurretActive)
                return false;

            turretHead.localEulerAngles = Vector3.forward * CalculateAngle(angle);

            if (shoot && !isBulletsActivated)
                bullets.Activate();

            return true;
        }

        public void ArrowAttackStop()
        {
            if (isTurretActive && !isBulletsActivated)
                bullets.Deactivate();
        }
        #endregion
    }
}
