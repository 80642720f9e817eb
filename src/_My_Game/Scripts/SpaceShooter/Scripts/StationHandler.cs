/*
 * Controls the player's station. In LateUpdate the latest touch aims the turret, the body turns
 * after it, and laser shells are fired at a capped rate while the level allows shooting. Health
 * starts at 20 in Start; MakeDamage lowers it, and AddHealth refills it. The level controller ends
 * the game once health is below zero. An intro animation switches to the idle loop through
 * _Waiter.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FenveFen;
using SpaceShooter.GameController;
using Random = UnityEngine.Random;
using UnityEngine;

namespace SpaceShooter
{
	public class StationHandler : MonoBehaviour
	{

        public static StationHandler instance;
	    public bool isValidTouchPoint = true;
        [SerializeField] private MeshRenderer bodyRenderer;
        [SerializeField] private PlayerHealthBar healthBar;
	    [SerializeField] private ScreanSmoothUI screanSmoothUI;

        [SerializeField] private Transform laserShellsSpawn;
        [SerializeField] private LaserShellsPoolManager laserShellsPM;
        [SerializeField] private Transform stationTurret;
        [SerializeField] private Transform stationBody;
        [SerializeField] private ParticleSystem cureEffect;
        [SerializeField] private ParticleSystem flash;
		private Vector2 targetDirection;
	    private Vector2 pointerPosition;
	    private Vector3 targetRotation;
		private float maxHealth;
		private float currentHealth;
	    private float fireRate;
	    private float nextShoot;
	    private Animation animShip;

	    private void Awake()
	    {
            instance = this;
            // maxHealth is still 0 here; Start assigns the real values.
            currentHealth = maxHealth;
        }

	    // Use this for initialization
        void Start () {
            animShip = this.GetComponent<Animation>();
            animShip.Play("station_idle2");
            System.Action actionWhenEnd = new System.Action(() => { animShip.Play("station_idle"); });
            // _Waiter waits until the clip is station_idle2, then until that clip reaches 95% of
            // its length, and then starts the looping idle animation.
            StartCoroutine(_Waiter("station_idle2", null, actionWhenEnd));

            
            maxHealth = 20f;
            fireRate = 0.225f;
            currentHealth = maxHealth;   
            healthBar.SetHealth(1);
	        bodyRenderer.sortingLayerName = "Character";
	        bodyRenderer.sortingOrder = 5;
        }
        protected IEnumerator _Waiter(string animName, System.Action actionWhenStartAnimation = null, System.Action actionWhenAnimationEnd = null)
        {
            while (animShip.clip.name != animName)
            {
                yield return null;
            }
            if (actionWhenStartAnimation != null)
            {
                actionWhenStartAnimation();
            }
            while (animShip.clip.name == animName && animShip[animName].normalizedTime < 0.95f)
            {
                yield return null;
            }
            if (actionWhenAnimationEnd != null)
            {
                actionWhenAnimationEnd();
            }
        }

	    void OnDestroy()
	    {
	        instance = null;
	    }

		void LateUpdate () 
		{        
			if (Input.touchCount > 0 && isValidTouchPoint)
			{
				// Only the most recent touch is used for aiming.
				pointerPosition = Camera.main.ScreenToWorldPoint(Input.GetTouch(Input.touchCount - 1).position);
				if (SpaceShooterLevelController.instance.isShootingAllowed && Time.time > nextShoot && !UIController.Instance.isGamePaused)
				{
					// With a fire rate of 0.225 s the station fires at most about 4.4 shots per
					// second.
					nextShoot = Time.time + fireRate;
					ShootLaserShell();
				}
				RotateTurret();
				RotateBody();
			}
		}

	    public void AddHealth()
	    {
	        cureEffect.Play();
	        currentHealth = maxHealth;
	        healthBar.SetHealth(1);
        }

	    public float GetHealth()
	    {
	        return currentHealth;
	    }

	    public void MakeDamage(float damage)
	    {
	        Vibration.Vibrate(200);
	        Camera.main.transform.DOShakePosition(0.2f,(Vector2.left/1.5f), 10).OnComplete(()=>
	        {
                Camera.main.transform.DOShakePosition(0.2f, (Vector2.right / 1.5f), 10);
            });
			// The health bar and damage frame update only while health stays positive. For
			// example, 5 damage at 20 max gives a fill of 0.75.
			currentHealth -= damage;
			if (currentHealth > 0)
		    {
		        float currentFillAmount = currentHealth/maxHealth;
                healthBar.SetHealth(currentFillAmount);
		        screanSmoothUI.ShowDamageFrame(currentFillAmount);
		    }
	    }
		private void RotateTurret () {
			targetDirection = (pointerPosition - (Vector2)stationTurret.position).normalized;
			// Vector2.Angle is unsigned, so the angle is measured from the right when the target
			// is above and from the left when it is below, then offset by ∓90. A target straight
			// up gives 90 − 90 = 0. A target down-right at 45° gives 135 + 90 = 225, which points
			// the turret's up axis at it.
			targetRotation = new Vector3(0f, 0f, Vector2.Angle(targetDirection, targetDirection.y > 0 ? Vector2.right : Vector2.left) + (targetDirection.y > 0 ? -90f : 90f));//determine signed angle -> turret's Z axis = up
			stationTurret.eulerAngles = targetRotation;
		}

		private void RotateBody () {
			// The body turns at most fixedDeltaTime × 350 degrees per frame, about 7° at the level
			// 1 step of 0.0204 s.
			stationBody.localRotation = Quaternion.RotateTowards (stationBody.localRotation, stationTurret.localRotation, Time.fixedDeltaTime * 350);
		}

		private void ShootLaserShell()
		{
		    AudioController.PlaySound("vistrel_osnovnogo_korablya", AudioController.StreamGroup.FX, 0.3f);
		    flash.Play();

            Vector2 direction = pointerPosition - (Vector2)laserShellsSpawn.position;
            laserShellsPM.ActivateLaserShell(laserShellsSpawn.position, direction);
		}
	}
    /// <summary>
    /// A press makes the circle collider a trigger for 0.1 seconds. Repeated presses restart that
    /// window, since the coroutine is stopped and started by name.
    /// </summary>
    public class TouchIgnorerHandler : MonoBehaviour
    {
      private void OnMouseDown()
        {
            GetComponent<CircleCollider2D>().isTrigger = true;
            StopCoroutine("wait");
            StartCoroutine("wait");
        }

        private IEnumerator wait()
        {
            yield return new WaitForSeconds(0.1f);
            GetComponent<CircleCollider2D>().isTrigger = false;
        }
    }
}
