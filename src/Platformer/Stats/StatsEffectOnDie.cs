/*
 * When the StatsSystem reports a death, plays a die sound at this object and spawns a death effect
 * at its position that is destroyed after 3 s. At quality level 0 the component destroys itself in
 * Awake and never subscribes. A death while the renderer is off-screen produces neither sound nor
 * effect.
 */
using UnityEngine;
using DG.Tweening;

namespace Platformer.Stats
{
    [RequireComponent(typeof(StatsSystem))]
    public class StatsEffectOnDie : MonoBehaviour
    {
        [SerializeField] GameObject effectOnDie;

        [SerializeField] AudioClip[] audiosOnDie;
        [SerializeField] float volumeAudio = 0.4f;
        [SerializeField] AudioPlatformer.AudioGroups audioGroup = AudioPlatformer.AudioGroups.Effect;

        void Awake()
        {
            if (QualitySettings.GetQualityLevel() == 0)
            {
                Destroy(this);
                // Destroy is deferred, so this return is what prevents the subscription.
                return;
            }

            GetComponent<StatsSystem>().OnDied += StatsSystem_OnDied;
        }

        void StatsSystem_OnDied(StatsSystem statsSystem)
        {
            var selfRenderer = GetComponent<Renderer>();
            // An object without a Renderer always gets the sound and effect.
            if (selfRenderer && !selfRenderer.isVisible)
            {
                return;
            }

            PlayDieSound();

            if (effectOnDie)
            {
                var effectObj = Instantiate(effectOnDie);
                effectObj.transform.position = transform.position;
                Destroy(effectObj, 3);
            }
        }

        public void PlayDieSound()
        {
            // An empty array plays nothing and a single clip plays directly. With more clips, the
            // integer Random.Range excludes its upper bound, so any index from 0 to Length-1 can
            // be chosen.
            if (audiosOnDie.Length == 0)
            {
                return;
            }
            else if(audiosOnDie.Length == 1)
            {
                AudioPlatformer.Instance.PlaySoundShortAtPoint(audiosOnDie[0], audioGroup, gameObject, volumeAudio);
            }
            else
            {
                AudioPlatformer.Instance.PlaySoundShortAtPoint(audiosOnDie[Random.Range(0, audiosOnDie.Length)], audioGroup, gameObject, volumeAudio);
            }
        }
    }
}
