using System.Collections;
using UnityEngine;

namespace Platformer.Initiate
{
    /// <summary>
    /// Sends the level's music and looping effects to AudioPlatformer once, then removes itself.
    /// </summary>
    [DisallowMultipleComponent]
    public class LevelSoundInitiate : MonoBehaviour
    {
        [SerializeField]
        protected float levelMusicVolume;

        [SerializeField]
        protected AudioClip[] levelMusic;
        [SerializeField]
        protected AudioClip[] levelLoopEffects;

        // Start is called before the first frame update
        IEnumerator Start()
        {
            //Даем время объекту PlayerController
            //Инициализировать все свои данные в ранних объектах 
            yield return null;

            // levelMusicVolume goes in as set in the inspector.
            AudioPlatformer.Instance.SetSoundsOnLevel(levelMusic, levelLoopEffects, levelMusicVolume);

            Destroy(this);
        }
    }
}
