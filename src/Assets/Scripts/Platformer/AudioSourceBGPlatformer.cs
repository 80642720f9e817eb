/*
 * On Start, hands the attached AudioSource to AudioPlatformer as a looping source, keeping its
 * inspector volume, then removes this component.
 */
using UnityEngine;

namespace Platformer
{
    [RequireComponent(typeof(AudioSource))]
    public class AudioSourceBGPlatformer : MonoBehaviour
    {
        [Header("Obsolete! Use Mixer group in Output source!")]
        public AudioPlatformer.AudioGroups audioGroup = AudioPlatformer.AudioGroups.Effect;

        private void Start()
        {
            AudioSource src = GetComponent<AudioSource>();
            AudioPlatformer.Instance.RegistrAudioSource(src, audioGroup, src.volume, true);
            Destroy(this);
        }
    }
}
