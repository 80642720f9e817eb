/*
 * Attack joystick that extends the movement joystick with an aiming spread, an ammunition
 * indicator and a minimum attack duration. A press starts the attack through the platformer UI and
 * sets a deadline 0.55 s ahead; releasing before it only flags the stop, and UpdateLogic keeps
 * sending arrow-attack angles every frame until the deadline passes, then clears IsActive and
 * stops the attack. The stick's vertical value becomes an angle within plus or minus halfAngle
 * degrees.
 */
using Platformer.Attack;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Platformer.UI
{
    public class AttackJoystick : SimpleJoystick , IRequiredUpdateHandler, IUpdateLogicHandler
    {
        /// <summary>
        /// Half of the default spread in degrees, restored by SetDefaultAngleAttack.
        /// </summary>
        private const float defaultHalfAngle = 25f;
        /// <summary>
        /// Default stick radius; Awake writes it before base.Awake runs.
        /// </summary>
        private const float defaultMoveRange = 45f;

        [SerializeField]
        private Image ammunitionImage;

        private float halfAngle;
        private float lastAngle;

        /// <summary>
        /// Set when the finger lifts before minimalAttackTime, so the attack keeps running until
        /// that time.
        /// </summary>
        private bool attackIsStoped;
        private float minimalAttackTime;

        private void Awake()
        {
            movementRange = defaultMoveRange;
            // Очень важно - параметры Value перезаписывает, завязывался бы на PlatformerUI - тормоза
            base.Awake();
        }

        /// <summary>
        /// Устанавливает маскимальное отклонение атаки от центра
        /// </summary>
        public void SetHalfAngleAttack(float halfAngle)
        {
            this.halfAngle = halfAngle;
        }

        /// <summary>
        /// Устанавливает стандартный мексимальный разброс во время атаки
        /// </summary>
        public void SetDefaultAngleAttack()
        {
            halfAngle = defaultHalfAngle;
        }

        /// <summary>
        /// Устанавливает значение радиуса джостика по умолчанию
        /// </summary>
        public void SetDefaultMoveRange()
        {
            movementRange = defaultMoveRange;
            // The cached reciprocal is updated together with the range so both describe the same
            // radius.
            oneOverMovementRange = 1 / movementRange;
        }

        public void SetAmmunitionAmount(float amountPercent)
        {
            ammunitionImage.fillAmount = amountPercent;
        }

        public void SetAmmunitionColor(Color color)
        {
            ammunitionImage.color = color;
        }

        public bool IsRequiredUpdate()
        {
            // Updated only while the object is active and IsActive is set; both release paths
            // clear IsActive.
            return gameObject.activeSelf && IsActive;
        }

        public void UpdateLogic()
        {
            if (attackIsStoped)
            {
                // Если отпустили палец
                if (Time.time > minimalAttackTime)
                {
                    IsActive = false;
                    StopAttack();
                    return;
                }
            }
            else
            {
                // With halfAngle 25, a stick y of 1 gives -25 and a y of -0.5 gives 12.5; after an
                // early release the angle stays frozen at its last value.
                lastAngle = -halfAngle * directionValue.y;
            }

            // Sent every updated frame, including the frames between an early release and the
            // deadline.
            platformerUI.ArrowAttack(lastAngle, directionValue.x, true);
        }

        private void StopAttack()
        {
            attackIsStoped = false;
            // Any exception from ArrowAttackStop is swallowed, so callers still go on to clear
            // IsActive.
            try
            {
                platformerUI.ArrowAttackStop();
            }
            catch
            {
            }
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            // A dead player's press is ignored entirely, so the base joystick never activates.
            if (playerController.statsPlayer.IsDied)
            {
                return;
            }

            base.OnPointerDown(eventData);
            attackIsStoped = false;
            // A tap at time 10.0 keeps the attack going until 10.55, however soon the finger
            // lifts.
            minimalAttackTime = Time.time + 0.55f;
            platformerUI.StartAttack();
            platformerUI.lootController.HideSelectWeaponMenu();
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            // A late release stops at once; an early one is left for UpdateLogic to finish at the
            // deadline.
            if (Time.time > minimalAttackTime)
            {
                StopAttack();
                IsActive = false;
            }
            else
            {
                attackIsStoped = true;
            }
        }

        /// <summary>
        /// Ускоряется время постоянной атаки бобма
        /// </summary>
        public void RefreshMinimalAttackTime()
        {
            // Zero makes any pending early release stop on the next UpdateLogic call.
            minimalAttackTime = 0;
        }

    }
}
