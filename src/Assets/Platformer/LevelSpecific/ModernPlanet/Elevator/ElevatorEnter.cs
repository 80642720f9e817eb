/*
 * One-shot elevator ride: the first player contact plays a sound, hides the UI and tweens the
 * elevator's Rigidbody2D to endPositionY over 3 seconds. When the tween completes, the game
 * switches to the StonePlanet_Underground scene.
 */
using DG.Tweening;
using FenveFen;
using UnityEngine;

namespace Platformer.LevelLogic
{
    public class ElevatorEnter : MonoBehaviour
    {
        public float endPositionY;
        public Rigidbody2D elevatorRigidbody;

        [SerializeField]
        private AudioClip soundActive;

        /// <summary>
        /// Set on the first player contact so that later contacts do not restart the ride.
        /// </summary>
        private bool playerEntered;

        void OnTriggerEnter2D(Collider2D collision)
        {
            if (!playerEntered && collision.CompareTag("Player"))
            {
                playerEntered = true;
                AudioPlatformer.Instance.PlaySoundShort(soundActive, AudioPlatformer.AudioGroups.Effect, 1);
                PlatformerUI.Instance.HideUI(true);                

                elevatorRigidbody.DOMoveY(endPositionY, 3).OnComplete(GoUndergroundScene);
            }
        }

        void GoUndergroundScene()
        {
            LoadPlatformer.SwitchScene(Scenes.StonePlanet_Underground);
        }
    }
}
