/*
 * Switches to the configured scene the first time a Player-tagged collider enters the trigger.
 */
namespace Platformer.LevelLogic
{
    using UnityEngine;

    public class DoorSceneLoader : MonoBehaviour
    {
        [SerializeField]
        private FenveFen.Scenes targetScene;

        private bool _isTriggeredOnce;

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (collision.CompareTag("Player") && !_isTriggeredOnce)
            {
                // The flag is set before switching, so further overlaps during loading do nothing.
                _isTriggeredOnce = true;
                
                LoadPlatformer.SwitchScene(this.targetScene);
            }
        }
    }
}
