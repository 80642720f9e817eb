/*
 * Drives the results popup spawned by TableOfResults. On start it picks the GUI camera and sets a
 * victory or defeat heading; 0.1 s later it marks the map's panel as open and, on a win, plays the
 * victory sound. Input is ignored for the first 1.5 s. The first tap after that calls
 * SetReadyFillTable, which starts the particles and a looping lightning sound and lets FillTable
 * write the rows. The second tap hides and destroys the popup, hands out the chest on victory and
 * clears the stored results.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SpaceMap;
using SpaceMap.Chests;

namespace Platformer.UI
{
    [RequireComponent(typeof(Image))]
    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(Canvas))]

    public class TableOfResultsCanvas : MonoBehaviour, IPointerDownHandler
    {
        [SerializeField]
        private ParticleSystem victoryParticle;

        [SerializeField]
        private ParticleSystem victoryLightning;

        [SerializeField]
        private AudioClip soundOnVictory;

        [SerializeField]
        private AudioClip soundLightnings;

        [SerializeField]
        private Text headText;

        private TableOfResultsElement[] elementsInTable;

        private Animator animator;

        /// <summary>
        /// False until the first accepted tap; it decides whether a tap reveals the rows or closes
        /// the table.
        /// </summary>
        private bool skipStep;
        private bool isReadyFillTable;
        private float timeDelayInactive;

        private AudioSource soundLightningSource;

        private void Awake()
        {
            animator = GetComponent<Animator>();
            // Includes inactive children so that rows hidden in the prefab can still be found by
            // key and activated.
            elementsInTable = GetComponentsInChildren<TableOfResultsElement>(true);
            timeDelayInactive = Time.time + 1.5f;
        }

        private void Start()
        {
            Canvas thisCanvas = GetComponent<Canvas>();
            try
            {
                // If no object has the tag, the exception is swallowed and the canvas keeps
                // whatever camera it had.
                thisCanvas.worldCamera = GameObject.FindWithTag("GUICamera").GetComponent<Camera>();
            }
            catch { }

            Invoke("OpenTable", 0.1f);

            if(TableOfResults.Instance.IsVictoryLast())
            {
                SetVictory();
            }
            else
            {
                SetDefeat();
            }
        }

        void OpenTable()
        {
            SpaceMap.GUIManager.Instance.PanelIsOpen = true;
            if (TableOfResults.Instance.IsVictoryLast())
            {
                AudioController.PlaySound(soundOnVictory, AudioController.StreamGroup.FX);
            }
            
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (timeDelayInactive > Time.time) return;

            if (skipStep)
            {
                TableOfResults.Instance.IsResultWidowOpen = false;
                animator.SetTrigger("Hide");
                victoryParticle.Stop();

                // The lightning sound was started looping, so it is stopped and released here
                // rather than left playing.
                if(soundLightningSource != null)
                {
                    soundLightningSource.Stop();
                    soundLightningSource.clip = null;
                    soundLightningSource = null;
                }
                victoryLightning.Stop();

                // The one-second delay leaves time for the Hide animation to play.
                Destroy(gameObject, 1f);

                SpaceMap.GUIManager.Instance.PanelIsOpen = false;
                SpaceMap.GameManager.Instance.MainCamera.TouchCamera.touchType = TouchCamera.TouchType.PointOnUI;
                if (TableOfResults.Instance.IsVictoryLast())
                {
                    // The chest type is read before ClearTable, which resets it through
                    // ClearResults; reversing the two steps would always hand out ChestType.none.
                    SpaceMap.GUIManager.Instance.chestsSystem.GetAChest(TableOfResults.Instance.GetChestType());
                    GetComponent<Image>().enabled = false;
                }
                TableOfResults.Instance.ClearTable();
            }
            else
            {
                SetReadyFillTable();
                animator.SetTrigger("Skip");
            }
        }

        public bool IsReadyFillTable()
        {
            return isReadyFillTable;
        }

        public void SetReadyFillTable()
        {
            isReadyFillTable = true;
            skipStep = true;
            victoryParticle.Play();
            victoryLightning.Play();
            AudioController.PlaySound(soundLightnings, out soundLightningSource, AudioController.StreamGroup.FX, -1f, loop: true);
        }

        public void SetVictory()
        {
            headText.text = LocalizationManager.GetString("victory");
            headText.color = new Color32(0x3B, 0xDE, 0xC8, 0xFF);
        }

        public void SetDefeat()
        {
            headText.text = LocalizationManager.GetString("defeat");
            headText.color = new Color32(0xCE, 0x45, 0x2D, 0xFF);
        }

        /// <summary>
        /// A key with no matching row is tolerated here: GetElement returns null and the resulting
        /// exception is caught. SetTime, SetWeaponIcon and SetFriendIcon have no such guard, so
        /// their rows must exist.
        /// </summary>
        public void SetValue(string keyName, int amount)
        {
            try
            {
                GetElement(keyName).SetAmount(amount);
            }
            catch { }
        }
         
        public void SetTime(int min, int sec)
        {
            GetElement("Time").SetTime(min, sec);
        }

        public void SetWeaponIcon(Sprite weaponIcon)
        {
            GetElement("Weapon").SetIcon(weaponIcon);
        }

        public void SetFriendIcon(Sprite friendIcon)
        {
            GetElement("FriendDog").SetIcon(friendIcon);
        }

        private TableOfResultsElement GetElement(string keyName)
        {
            // Linear scan, where the first row with a matching key wins; null is returned when
            // none matches.
            foreach(var element in elementsInTable)
            {
                if (element.keyName == keyName)
                    return element;
            }
            return null;
        }
    }
}
