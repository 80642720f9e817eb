/*
 * Checkpoint that the player touches either to change scene or to be offered a save at this point.
 * Touches are limited to one attempt every 2 seconds. The IPlayerSpawnHandler callbacks mark the
 * point activated, which plays its particles and disables its BoxCollider2D.
 * ThePlayerWasAlreadyHere also hides the listed objects, and both callbacks are virtual so
 * subclasses can extend them.
 */
using FenveFen;
using UnityEngine;

namespace Platformer.LevelLogic
{
    public class SavePointPlayer : MonoBehaviour, IPlayerSpawnHandler
    {
        [SerializeField]
        protected ParticleSystem particlesOnActive1, particlesOnActive2, particlesOnActive3, particleOnSwitchScene;
        [SerializeField]
        protected Animator _Animator;
        [SerializeField]
        protected AudioClip activateSound;
        [SerializeField]
        private GameObject[] deactivateOnAlready;

        [SerializeField]
        [Header("Change scene")]
        protected bool isChangeScene;
        [SerializeField]
        protected Scenes goToScene;

        /// <summary>
        /// Set once by Activate, which makes later Activate calls do nothing.
        /// </summary>
        protected bool isActivated;
        [SerializeField]
        protected bool isSaveHere = true;
        protected bool isReady = true;
        protected float timeNextTryActivate = 0;

        public int CrystalPrice
        {
            get
            {
                return 30;
            }
        }

        public bool IsSaveHere
        {
            get
            {
                return isSaveHere;
            }
        }

        public bool IsSpawnDefault
        {
            get
            {
                return true;
            }
        }

        protected void OnTriggerEnter2D(Collider2D collision)
        {
            if (collision.CompareTag("Player"))
            {
                // The 2-second window restarts on every accepted touch, whether or not a save is
                // then offered.
                if (timeNextTryActivate > Time.time)
                    return;
                else
                    timeNextTryActivate = Time.time + 2;
                if (isChangeScene)
                {
                    // Player movement is stopped before the scene switch is requested.
                    PlayerController.CurrentPlayer.StopMovement();
                    LoadPlatformer.ApplySwitchScene(goToScene);
                }
                else
                {
                    // A save is offered only when the player's stats accept this transform. The
                    // point is then stored as the temporary spawn point and the UI shows the fixed
                    // price of 30.
                    if (PlayerController.CurrentPlayer.statsPlayer.IsCanSaveThisCheckPoint(transform))                
                    {
                        PlayerController.CurrentPlayer.statsPlayer.SetTempSpawnPoint(transform);
                        PlatformerUI.Instance.ShowSavePointMessage(CrystalPrice);
                    }
                }
            }
        }

        public void Activate()
        {
            if (isActivated)
            {
                return;
            }
            // Requires a BoxCollider2D on this object; disabling it stops further contacts through
            // it.
            GetComponent<BoxCollider2D>().enabled = false;
            isActivated = true;
            particlesOnActive1.Play();
            particlesOnActive2.Play();
            particlesOnActive3.Play();
        }

        public virtual void ThePlayerStartedHere()
        {
            // The start-of-scene path plays the extra scene-switch particles and the sound before
            // activating.
            particleOnSwitchScene.Play();
            PlaySoundActivate();
            Activate();
        }

        public virtual void ThePlayerWasAlreadyHere()
        {
            Activate();
            for (var i = 0; i < deactivateOnAlready.Length; i++)
            {
                deactivateOnAlready[i].SetActive(false);
            }
        }

        protected void PlaySoundActivate()
        {
            // Any exception from the audio call is caught and ignored, so ThePlayerStartedHere
            // always goes on to call Activate.
            try
            {
                AudioPlatformer.Instance.PlaySoundShortAtPoint(
                    activateSound,                
                    AudioPlatformer.AudioGroups.Effect,
                    gameObject,
                    .3f
                );
            }
            catch
            {

            }
        }
    }
}
