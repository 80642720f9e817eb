/*
 * Gate to the turret scene, guarded by two flasks. Each flask death shakes the camera and lowers
 * the count. At zero, the camera pans to the door, which opens and stops blocking the way. A
 * player entering with the count at zero walks in, then the door closes and the turret scene
 * loads. A player entering earlier sees a cable flash, hears an error and is shown the flasks,
 * which are then marked as targets.
 */
namespace Platformer.LevelLogic
{
    using UnityEngine;
    using FenveFen;
    using DG.Tweening;

    public class EntranceToTurret : MonoBehaviour
    {
        public Transform playerPosition;
        public SpriteRenderer cableSprite;
        public BoxCollider2D blocWayInTurret;
        public Color helpCableColor;
        public AudioClip errorSound;
        public AudioClip doorSound;
        public Transform cameraTargetEntrance;
        public Transform cameraPositionOnTurret;
        public Transform cameraPositionOnColbes;
        public ColbeActivteTurret colbe1;
        public ColbeActivteTurret colbe2;

        /// <summary>
        /// The number of flasks still standing. Start sets it to 2 for colbe1 and colbe2, and
        /// RegistrationColbe can raise it.
        /// </summary>
        int amountActiveComputers;

        CameraPlatformer cameraFollow;
        Animator _Animator;

        bool triggerColor = true;
        bool playerIsEnter;
        int repeatHelpColor;

        void Awake()
        {
            _Animator = GetComponent<Animator>();
        }

        void Start()
        {
            amountActiveComputers = 2;
            cameraFollow = Camera.main.GetComponent<CameraPlatformer>();
        }

        public void OnTriggerEnter2D(Collider2D collision)
        {
            // playerIsEnter stops the entry sequence from starting twice.
            if (collision.tag != "Player" || playerIsEnter)
            {
                return;
            }

            if (amountActiveComputers < 1)
            {
                playerIsEnter = true;
                PlatformerUI.Instance.HideUI(true);
                // OnPlayerSitteth is handed to MoveTowardWhile as its callback, so the door closes
                // only after that movement ends.
                PlayerController.CurrentPlayer.MoveTowardWhile(true, 2, OnPlayerSitteth);
            }
            else if (repeatHelpColor < 1)
            {
                // ShowCableColor lowers the count before each tween, so a start of 8 gives 8
                // tweens of 2 seconds, alternating between the help color and white.
                repeatHelpColor = 8;
                ShowCableColor();
                AudioPlatformer.Instance.PlaySoundShort(errorSound);
                PlayerController.CurrentPlayer.playerSounds.PlayAngry();
                ShowCameraColbe();
            }
        }

        public void DestroyOneColbe(Transform colbeTran)
        {
            cameraFollow.ShakeExplosion(colbeTran.position, 1.5f);
            amountActiveComputers--;

            // The door opens only on the exact step to zero, so later decrements don't repeat it.
            if (amountActiveComputers == 0)
            {
                // The door opens in the callback, so the door animation plays while the camera is
                // looking at it.
                cameraFollow.LookAtTarget(cameraPositionOnTurret, 1.5f, OnCameraOnDoor, null, 1f);
            }
        }

        public void RegistrationColbe()
        {
            amountActiveComputers++;

        }

        public void ShowCameraColbe()
        {
            cameraFollow.LookAtTarget(cameraPositionOnColbes, 1.5f, OnCameraOnColbe, null, 0f);
        }

        void OnCameraOnDoor()
        {
            _Animator.SetTrigger("OpenDoorTrig");
            AudioPlatformer.Instance.PlaySoundShort(doorSound);
            blocWayInTurret.enabled = false;
        }

        void OnCameraOnColbe()
        {
            colbe1.EnableAimTarget();
            colbe2.EnableAimTarget();
        }

        void OnPlayerSitteth()
        {
            _Animator.ResetTrigger("OpenDoorTrig");
            _Animator.SetTrigger("CloseDoorTrig");
            AudioPlatformer.Instance.PlaySoundShort(doorSound);
            cameraFollow.SetTarget(cameraTargetEntrance);
            // The scene switch waits half a second so the door-closing animation and sound start
            // first.
            Invoke("GoInTurretScene", 0.5f);
        }

        void ShowCableColor()
        {
            repeatHelpColor--;
            // Chains itself through OnComplete until the count reaches -1. An even count ends on
            // white, and a new hint may start once the count hits 0.
            if (repeatHelpColor > -1)
            {
                cableSprite.DOColor(triggerColor ? helpCableColor : Color.white, 2).OnComplete(ShowCableColor);
                triggerColor = !triggerColor;
            }
        }

        void GoInTurretScene()
        {
            LoadPlatformer.SwitchScene(FenveFen.Scenes.IcePlanet_Turret);
        }
    }
}
