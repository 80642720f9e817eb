/*
 * Reacts to the StatsSystem's OnPostDied event by playing audioAfterDieDelay and spawning
 * effectAfterDieDelay at this object's position for 3 s.
 */
using UnityEngine;
using DG.Tweening;

namespace Platformer.Stats
{
    [RequireComponent(typeof(StatsSystem))]
    public class StatsEffectOnPostDie : MonoBehaviour
    {
        [SerializeField] protected GameObject effectAfterDieDelay;

        [SerializeField] protected AudioClip audioAfterDieDelay;
        [SerializeField] protected AudioPlatformer.AudioGroups audioGroup = AudioPlatformer.AudioGroups.Effect;

        void Awake()
        {
            var selfStats = GetComponent<StatsSystem>();
            selfStats.OnPostDied += StatsSystem_OnPostDied;
        }

        void StatsSystem_OnPostDied(StatsSystem statsSystem)
        {
            // When no AudioPlatformer instance exists, the clip goes through AudioController's FX
            // stream instead.
            if (AudioPlatformer.Instance)
            {
                AudioPlatformer.Instance.PlaySoundShort(audioAfterDieDelay, audioGroup, 0.5f, 1);
            }
            else
            {
                AudioController.PlaySound(audioAfterDieDelay, AudioController.StreamGroup.FX, -1f, false, 1f);
            }

            if (effectAfterDieDelay)
            {
                var effectObj = Instantiate(effectAfterDieDelay);
                effectObj.transform.position = transform.position;
                Destroy(effectObj, 3);
            }
        }
    }
}
