/*
 * A pooled pickup. Activate places and enables it, and OnEnable plays a sound, snaps it to scale
 * 0.7 and shakes it. Unless a laser shell hits it, the object disables itself after 3.5 + 1.2 =
 * 4.7 seconds. A hit calls Deactivate, which plays the child particle effect, applies the effect
 * of its Type, then floats it 1.5 units up over 0.75 seconds before disabling it. OnDisable
 * cancels its fade and disable timers and its tweens, so a reused instance starts fresh.
 */
using Platformer;
using SpaceShooter.GameController;
using UnityEngine;
using DG.Tweening;

namespace SpaceShooter
{
    public class BonusHandler : MonoBehaviour, IElementInPool, INowAliveHandler
    {
        public enum Type
        {
            FIRST_AID_KIT,
            SHIELD,
            BOMB,
            LEVEL_BOOST
        }
        
        [SerializeField] private Animation destroyAllAnger;
        
        public Type type;

        private ShieldController _shieldController;
        private bool isTriggeredOnce;

        private void Awake()
        {
            // The parent must be a BonusesPoolManager, and its shield reference is what SHIELD
            // bonuses activate.
            _shieldController = transform.parent.GetComponent<BonusesPoolManager>().ShieldController;
        }

        private void OnEnable() {
            AudioController.PlaySound("bonusAppear");
            transform.DOScale(0.7f, 0);
            transform.DOShakeScale(3.5f, 0.1f, 10, 90);
            Invoke("FadeDeactivateBonus", 3.5f);
            isTriggeredOnce = false;
        }

        private void OnDisable() {
            CancelInvoke("FadeDeactivateBonus");
            CancelInvoke("DisableObject");
            transform.DOKill();
        }

        void OnTriggerEnter2D(Collider2D other) {
            // isTriggeredOnce stops a second overlap from applying the effect twice, and OnEnable
            // resets it for the next use.
            if (other.CompareTag("LaserShell") & !isTriggeredOnce) {
                isTriggeredOnce = true;
                Deactivate();
            }
        }

        private void FadeDeactivateBonus() {
            Invoke("DisableObject", 1.2f);
        }

        private void ResetDestroyAllAsteroidsValue() {
            SpaceShooterLevelController.instance.isDestroyAllAsteroidsAndEnemy = false;
        }

        public void Activate(Vector3 spawnPosition, bool isAgression = false)
        {
            transform.position = spawnPosition;
            gameObject.SetActive(true);
        }

        public void Deactivate()
        {
            transform.GetChild(0).GetComponent<ParticleSystem>().Play();
            switch (type) {
                case Type.FIRST_AID_KIT : {
                    StationHandler.instance.AddHealth();
                    break;
                }
                case Type.SHIELD : {
                    _shieldController.Activate();
                    break;
                }
                case Type.BOMB : {
                    // The flag stays set for 0.1 seconds until the Invoke below resets it, and
                    // during that time enemy controllers that check it in Update destroy
                    // themselves.
                    SpaceShooterLevelController.instance.isDestroyAllAsteroidsAndEnemy = true;
                    destroyAllAnger.Play();
                    Vibration.Vibrate(200);
                    
                    // Zooms the camera in to 4.5 over half a second, then back out to 5.
                    Camera.main.DOOrthoSize(4.5f, 0.5f).OnComplete(delegate {
                        Camera.main.DOOrthoSize(5, 0.5f);
                    });
                    break;
                }
                case Type.LEVEL_BOOST : {
                    SpaceShooterLevelController.instance.AddGameScore(5);
                    break;
                }
            }
            Invoke("ResetDestroyAllAsteroidsValue", 0.1f);
            
            var flyTime = 0.7f;
            transform
                .DOMoveY(transform.position.y + 1.5f, flyTime + 0.05f)
                .OnComplete(DisableObject);
        }

        private void DisableObject() {
            gameObject.SetActive(false);
        }

        #region IElementInPool
        public GameObject GetInstance()
        {
            return gameObject;
        }

        public string GetDistinctive()
        {
            return type.ToString();
        }

        public void SetSpecificParams(object component)
        {
           
        }
        #endregion

        #region INowAliveHandler
        public bool IsNowAlive()
        {
            // BonusesPoolManager treats an active bonus as busy, including one still floating up
            // after pickup.
            return gameObject.activeSelf;
        }
        #endregion
    }
}
