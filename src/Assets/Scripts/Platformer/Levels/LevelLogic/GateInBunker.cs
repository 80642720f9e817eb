/*
 * On the first player contact, this hides the UI and walks the player in while both gate halves
 * slide open over 0.8 seconds. The first bunker scene loads once the walk ends.
 */
namespace Platformer.LevelLogic
{
    using FenveFen;
    using UnityEngine;
    using DG.Tweening;

    [RequireComponent(typeof(BoxCollider2D))]
    public class GateInBunker : MonoBehaviour
    {
        [SerializeField]
        Transform leftGate;
        [SerializeField]
        Transform rightGate;
        bool isPlayerTriggered;

        void OnTriggerEnter2D(Collider2D collision)
        {
            // The flag makes the sequence run once per gate.
            if (!isPlayerTriggered && collision.tag == "Player")
            {
                isPlayerTriggered = true;
                PlatformerUI.Instance.HideUI(true);
                PlayerController.CurrentPlayer.MoveTowardWhile(true, 2f, AfterInBunker);
                // Fixed local X targets of -8.92 and -1.96 set the gates' open positions.
                leftGate.DOLocalMoveX(-8.92f, 0.8f);
                rightGate.DOLocalMoveX(-1.96f, 0.8f);
            }
        }

        void AfterInBunker()
        {
            LoadPlatformer.SwitchScene(Scenes.IcePlanet_BunkerPart1);
        }
    }
}
