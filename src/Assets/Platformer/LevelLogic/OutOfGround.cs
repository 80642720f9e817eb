/*
 * Acts as a boundary that handles whatever leaves its trigger according to its tag. For the
 * player, the camera component is turned off and the player is killed. Enemies and enemy bombs are
 * killed through IDiedHandler when they have one. Destructible entities are killed through
 * StatsSystem, or destroyed outright when they have none. Any other tag is ignored.
 */
using Platformer.Stats;
using UnityEngine;

namespace Platformer.LevelLogic
{
    public class OutOfGround : MonoBehaviour
    {
        public void OnTriggerExit2D(Collider2D collision)
        {
            switch (collision.tag)
            {
                case "Player":
                    // The camera component is disabled before the kill and is switched back on
                    // only by OnPostDiePlayer.
                    CameraPlatformer camera = Camera.main.GetComponent<CameraPlatformer>();
                    camera.enabled = false;
                    PlayerController.CurrentPlayer.statsPlayer.KillSelfOutOfGround();
                    break;
                case "Enemy":
                case "EnemyBomb":

                    IDiedHandler dieBody = collision.GetComponent<IDiedHandler>();
                    if (dieBody != null)
                    {
                        dieBody.KillSelf();
                    }
                    break;
                case "DestroedEntity":

                    StatsSystem stats = collision.GetComponent<StatsSystem>();
                    // Unity's bool conversion treats a missing StatsSystem as false.
                    if (stats)
                    {
                        stats.KillSelf();
                    }
                    else
                    {
                        Destroy(collision.gameObject);
                    }
                    break;
            }
        }

        /// <summary>
        /// Unsubscribes itself first, so it runs once per subscription, and then re-enables the
        /// camera component.
        /// </summary>
        void OnPostDiePlayer(StatsSystem stats)
        {
            PlayerController.CurrentPlayer.statsPlayer.OnPostDied -= OnPostDiePlayer;
            Camera.main.GetComponent<CameraPlatformer>().enabled = true;
        }
    }
}
