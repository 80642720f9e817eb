/*
 * Shows a one-time hint when the player enters this object's trigger. It disables its
 * BoxCollider2D, plays an optional particle and a sound, and shows a message unless the saved
 * weapon is the Howitzer. The message floats up and then hides. If the optional linked StatsSystem
 * dies, the message is hidden and cannot be triggered again.
 */
using DG.Tweening;
using Platformer.Attack;
using UnityEngine;
using UnityEngine.UI;

namespace Platformer
{
    public class ShowHelpInWorld : MonoBehaviour
    {
        [SerializeField] StatsSystem deactivateOnDieThis;
        [SerializeField] GameObject messageObject;
        [SerializeField] ParticleSystem helpParticle;
        [SerializeField] AudioClip aimTargetSound;

        bool canShowHelp = true;

        void Start()
        {
            if (deactivateOnDieThis)
            {
                deactivateOnDieThis.OnDied += DeactivateOnDieThis_OnDied;
            }
        }

        void DeactivateOnDieThis_OnDied(StatsSystem statsSystem)
        {
            Deactivate();
        }

        void OnTriggerEnter2D(Collider2D collision)
        {
            if (canShowHelp && collision.CompareTag("Player"))
            {
                Activate();
            }
        }

        public void Activate()
        {
            // The flag and the disabled collider together keep a second entry from replaying the
            // hint.
            canShowHelp = false;

            GetComponent<BoxCollider2D>().enabled = false;
            if (helpParticle)
            {
                helpParticle.Play();
            }
            AudioPlatformer.Instance.PlaySoundShort(aimTargetSound, AudioPlatformer.AudioGroups.Effect, 0.5f, 1f);

            if (SaveManager.GetCurrWeaponID() != AttackType.Howitzer)
            {
                messageObject.SetActive(true);
                // The target y is this object's local y plus 2, applied to the message's local
                // position over 4 s, after which Deactivate hides it.
                messageObject.transform.DOLocalMoveY(transform.localPosition.y + 2, 4f).OnComplete(Deactivate);
            }
        }

        void Deactivate()
        {
            canShowHelp = false;

            // Killing the tween means a hide caused by death leaves no tween running to call
            // Deactivate again.
            messageObject.transform.DOKill();
            messageObject.SetActive(false);
        }
    }
}
