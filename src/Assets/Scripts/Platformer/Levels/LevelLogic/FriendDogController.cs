/*
 * Ends the jungle part. When the dog's trigger touches ground, its parent's rigidbody turns
 * kinematic and the dog stops falling. When it touches the player, the game loads the final comic
 * scene.
 */
using UnityEngine;
using FenveFen;

namespace Platformer.LevelLogic
{
    /// <summary>
    /// jungle part final comic
    /// </summary>
    public class FriendDogController : MonoBehaviour
    {
        void OnTriggerEnter2D(Collider2D collision)
        {
            if (collision.CompareTag("Ground"))
            {
                transform.parent.GetComponent<Rigidbody2D>().isKinematic = true;
            }
            else if (collision.CompareTag("Player"))
            {
                SceneLoader.Instance.SwitchToScene(Scenes.JunglePlanet_FinalComic);
            }
        }
    }
}
