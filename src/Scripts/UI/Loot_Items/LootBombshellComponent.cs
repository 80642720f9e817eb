/*
 * Turns a joystick-style UI control into a bomb thrower. While the pointer is held, ShowDirectory
 * repeats every 0.05 s: it reads the stick, chooses a side, and lays out trajectory markers under
 * the player's directoryAttack object. On release, the bomb is thrown if LootInPanelConsumable
 * still holds one, and that one is then consumed. ShowDirectory writes spawnPosition and
 * sideDirection, and Apply reads them, so a throw uses the state from the latest preview.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Platformer;

namespace Platformer.UI
{
    [System.Obsolete("Old system")]
    [RequireComponent(typeof(LootInPanelConsumable))]
    public class LootBombshellComponent : SimpleJoystick, ILootComponent
    {
        [SerializeField]
        private AudioClip[] bombActivate;
        private Image baseImage;
        /// <summary>
        /// Vertical stick value from an earlier release, reused as throw power for a quick re-tap.
        /// </summary>
        private float lastYValue;
        /// <summary>
        /// Set 5 s ahead on release and cut to 0.2 s ahead on a press inside that window; while it
        /// lies in the future, the stored lastYValue is used instead of the live stick.
        /// </summary>
        private float timeForFastUsage;
        private float gravityObject;

        public GameObject bombPrefab;
        private float sideDirection = 1;
        private LootInPanelConsumable lootConsumable;
        private Vector3 spawnPosition;

        private void Awake()
        {
            base.Awake();
            baseImage = baseTransform.GetComponent<Image>();
            lootConsumable = GetComponent<LootInPanelConsumable>();
        }

        private void Start()
        {
            base.Start();
            // Preview gravity, five times the physics gravity magnitude; it is used only to draw
            // the markers.
            gravityObject = Physics2D.gravity.magnitude * 5;
        }

        private void OnDestroy()
        {
            CancelInvoke("ShowDirectory");
        }

        public bool Apply()
        {
            Vector2 vectorDamage = GetDirectionBomb(sideDirection, lastYValue);

            AudioPlatformer.Instance.PlaySoundShort(bombActivate[Random.Range(0, bombActivate.Length)], AudioPlatformer.AudioGroups.PlayerSounds);

            var newBomb = Instantiate(bombPrefab, spawnPosition, Quaternion.Euler(Vector3.zero));
            // The impulse is applied at the player's position, away from the bomb's centre, so it
            // can also make the bomb spin.
            newBomb.GetComponent<Rigidbody2D>().AddForceAtPosition(vectorDamage, playerController.transform.position, ForceMode2D.Impulse);

            return true;
        }

        public string GetLootName()
        {
            return "Bombshell";
        }

        public bool IsCanNowUsed()
        {
            try
            {
                // Any exception while asking the current player is treated as usable.
                return !PlayerController.CurrentPlayer.PlayerHasNoControl();
            }
            catch
            {
                return true;
            }
        }

        public bool IsSelected()
        {
            return true;
        }

        public void SetObjectActive(bool isActive)
        {
            gameObject.SetActive(isActive);
        }

        #region Joystick
        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!IsCanNowUsed())
            {
                return;
            }

            base.OnPointerDown(eventData);

            if (timeForFastUsage > Time.time)
            {
                timeForFastUsage = Time.time + 0.2f;
            }

            SetActiveVisuality(true);
            InvokeRepeating("ShowDirectory", 0, 0.05f);
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            // Take the live stick y on the first throw or once the quick window has expired; a
            // release within 0.2 s of a repeat press keeps the old value. Example: a throw at y =
            // 0.8, then a 0.1 s tap one second later, reuses 0.8.
            if (lastYValue == 0 || timeForFastUsage < Time.time)
            {
                lastYValue = directionValue.y;
            }

            base.OnPointerUp(eventData);
            SetActiveVisuality(false);
            timeForFastUsage = Time.time + 5;

            if (lootConsumable.IsPossibilityToUse() && Apply())
            {
                lootConsumable.UseOne();
            }

            CancelInvoke("ShowDirectory");
        }

        private void SetActiveVisuality(bool isActive)
        {
            baseImage.enabled = isActive;
            playerController.directoryAttack.SetActive(isActive);
        }


        private void ShowDirectory()
        {
            UpdateSideDirection();

            Vector2 vectorDamage = GetDirectionBomb(sideDirection, timeForFastUsage < Time.time ? directionValue.y : lastYValue);

            spawnPosition = playerController.transform.position + new Vector3(sideDirection * 2.0f, 1);
            float roughlySpeed = Mathf.Sqrt(vectorDamage.x * vectorDamage.x + vectorDamage.y * vectorDamage.y);
            // The degree and radian conversions cancel, so angle stays in radians as Cos and Sin
            // expect.
            float angle = Mathf.Rad2Deg * Mathf.Atan2(vectorDamage.y, vectorDamage.x) * Mathf.Deg2Rad;
            float timer = 0;
            var trajectoryParent = playerController.directoryAttack.transform;

            // Child 0 is skipped; child i is placed at time (i - 1) * 0.05 s along the arc.
            for (int i = 1; i < trajectoryParent.childCount; i++)
            {
                float speedTime = roughlySpeed * timer;
                float offsetX = speedTime * Mathf.Cos(angle);
                float offsetY = (speedTime * Mathf.Sin(angle)) - (gravityObject * timer * timer) / 2;

                Vector2 position = new Vector2(spawnPosition.x + offsetX, spawnPosition.y + offsetY);
                var trajectoryPoint = trajectoryParent.GetChild(i);
                trajectoryPoint.gameObject.SetActive(true);
                trajectoryPoint.position = position;
                trajectoryPoint.eulerAngles = Vector3.forward * (Mathf.Atan2((vectorDamage.y - (gravityObject * timer)), vectorDamage.x) * Mathf.Rad2Deg);
                timer += 0.05f;
            }
        }

        /// <summary>
        /// Clamps negative power to 0, maps p to 1.5 p + 0.7, then scales to 15 horizontally and 8
        /// vertically. Example: y = 1 gives 2.2 and a vector of (33 * side, 17.6); y = 0 or below
        /// gives (10.5 * side, 5.6).
        /// </summary>
        private Vector2 GetDirectionBomb(float sideDirection, float power)
        {
            power = power < 0 ? 0 : power;
            power *= 1.5f;
            power += 0.7f;

            return new Vector2(sideDirection * 15.0f * power, 8 * power);
        }

        private void UpdateSideDirection()
        {
            if (directionValue.x < -0.3f)
            {
                sideDirection = -1;
            }
            else if (directionValue.x > 0.3f)
            {
                sideDirection = 1;
            }
            else
            {
                sideDirection = playerController.GetPlayerFaceDirection();
            }
        }
        #endregion

        #region InterfaceInPanel
        public void OnPickUp(int amount) { }

        public bool IsNeedUseFirstItem()
        {
            return false;
        }

        public int LoadAmountPrefs()
        {
            return SaveManager.GetTotalBombshels();
        }

        public void SaveAmountPrefs(int currAmount)
        {
            SaveManager.SetTotalBombshels(currAmount);
        }
        #endregion
    }
}
