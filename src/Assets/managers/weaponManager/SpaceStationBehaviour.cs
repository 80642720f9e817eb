/*
 * Moves the map station between StopPositions, where level n uses StopPositions[n-1], and routes
 * its clicks according to game state. As an IPanelInfoHandler it reports the Spaceship type, a
 * fixed scene and name, and null for every icon, miner and indicator.
 */
using DG.Tweening;
using FenveFen;
using Stores;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace SpaceMap
{
    [RequireComponent(typeof(Rigidbody2D))]
    public class SpaceStationBehaviour : MonoBehaviour, IPointerClickHandler, IPanelInfoHandler
    {
        public Transform[] StopPositions;
        public string Name = "Dragon 12";
        public ParticleSystem Fire;
        public SpriteRenderer touchSprite;
        public GameObject arrowAnimation;

        public Renderer model3d;

        private Rigidbody2D rigidbody2D;
        
        private float countToLastTouch= default(float);
        private bool wasTouchIndicateStart;

        private void Start()
        {
            rigidbody2D = GetComponent<Rigidbody2D>();
            model3d.sortingOrder = 6; 

            // The touch hint is shown only before StonePlanet.
            if (GameManager.Instance.State < ProgresStates.StonePlanet) {
                touchSprite.gameObject.SetActive (true);
            }
        }

        public void EnableArrowAnimation(bool isEnabled) {
            arrowAnimation.SetActive (isEnabled);
        }

        /// <summary>
        /// currentLevel must be from 1 to StopPositions.Length. With isStart the station snaps to
        /// the stop. Otherwise the hint hides, fire plays and the move lasts 0.7 seconds per unit,
        /// e.g. 7 s for 10 units. On arrival it rotates in 0.5 s, stops the fire and shows the hint
        /// again below StonePlanet.
        /// </summary>
        public void MoveToNextPlanet(int currentLevel, bool isStart = false)
        {
            if (isStart) {
                rigidbody2D.rotation = StopPositions [currentLevel - 1].eulerAngles.z;
                rigidbody2D.position = StopPositions [currentLevel - 1].position;
			} else {
				touchSprite.gameObject.SetActive (false);
				Fire.Play ();

				float DistanceMod = Vector2.Distance (rigidbody2D.position, StopPositions [currentLevel - 1].position) * 0.7f;
				rigidbody2D.DOMove (StopPositions [currentLevel - 1].position, DistanceMod).OnComplete (() => {
					transform.DORotate (StopPositions [currentLevel - 1].eulerAngles, 0.5f);
					Fire.Stop ();
					if(currentLevel < (int)ProgresStates.StonePlanet)
						touchSprite.gameObject.SetActive (true);
				});
			}
        }

        /// <summary>
        /// Clicks that TouchCamera marked as swipes are ignored. At StonePlanet nothing happens, in
        /// the two asteroid start states the click passes to belt 0 or 1, and in every other state
        /// the panel opens. eventData is never read, so the null sent by TouchCamera is fine.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (GameManager.Instance.MainCamera.TouchCamera.touchType == TouchCamera.TouchType.IsSwipe) {
                return;
            }

            switch (GameManager.Instance.State)
            {
                case ProgresStates.StonePlanet:
                    return;
                case ProgresStates.Asteroid_1_start:
                    GameManager.Instance.MapManager.AllAsteroidsBelt[0].OnPointerClick(null);
                    return;
                case ProgresStates.Asteroid_2_start:
                    GameManager.Instance.MapManager.AllAsteroidsBelt[1].OnPointerClick(null);
                    return;
                default:
                    GUIManager.Instance.ShowPanel(this);
                    break;
            }            
        }

        /// <summary>
        /// Same snap as MoveToNextPlanet with isStart, without touching the fire or the hint.
        /// </summary>
        public void SetSavedPosition(int currentLevel)
        {
            rigidbody2D.rotation = StopPositions[currentLevel - 1].eulerAngles.z;
            rigidbody2D.position = StopPositions[currentLevel - 1].position;
        }

        public ObjectType GetObjectType()
        {
            return ObjectType.Spaceship;
        }

        public bool IsWasConquered()
        {
            return true;
        }

        public Scenes GetTargetScene()
        {
            return Scenes.SpaceMapNew;
        }

        public string GetName()
        {
            return Name;
        }

        public Sprite GetIcon()
        {
            return null;
        }

        public Image GetOutline()
        {
            return null;
        }

        public bool IsUnderAttack()
        {
            return false;
        }

        public Sprite GetInfoIcon1()
        {
            return null;
        }

        public Sprite GetInfoIcon2()
        {
            return null;
        }

        public Miner GetMiner()
        {
            return null;
        }

        public PlanetUIIndicators GetIndicators()
        {
            return null;
        }
    }
}
