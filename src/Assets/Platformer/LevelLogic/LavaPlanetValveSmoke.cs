/*
 * Repeatedly fires a particle burst with a flame sound and damages the player when the particles
 * hit them. Bursts are scheduled with InvokeRepeating from OnEnable. A burst is skipped while the
 * player has no control or while the circle cast finds an EnemyEntity collider.
 */
using Platformer.LevelLogic;
using UnityEngine;

namespace Platformer.LevelLogic
{
    [RequireComponent(typeof(ParticleSystem))]
    public class LavaPlanetValveSmoke : MonoBehaviour
    {
        [SerializeField]
        private float enabledDelay;
        [SerializeField]
        private float delayTime;
        [SerializeField]
        private float damagePerTick;
        [SerializeField]
        private AudioSource flameSound;
        
        private ParticleSystem mainParticle;
        private float timeNextAttack;

        void Awake()
        {
            mainParticle = GetComponent<ParticleSystem>();
        }

        void OnEnable()
        {
            // The first burst comes after enabledDelay seconds, then repeats every delayTime + 2
            // seconds; a delayTime of 3 repeats every 5 s.
            InvokeRepeating("Activate", enabledDelay, delayTime + 2f);
        }

        void OnParticleCollision(GameObject other)
        {
            // Damage is throttled to once per 0.3 s however many particles hit. timeNextAttack
            // starts at 0, so the first hit always counts.
            if (timeNextAttack < Time.time && other.CompareTag("Player"))
            {
                timeNextAttack = Time.time + 0.3f;
                PlayerController.CurrentPlayer.statsPlayer.TakeDamage(damagePerTick, null);
            }
        }

        public void SetEnabled(bool isActive)
        {
            enabled = isActive;
            // Disabling a MonoBehaviour does not stop InvokeRepeating, so the repeat is cancelled
            // explicitly. Re-enabling runs OnEnable, which schedules it again.
            if(isActive == false)
                CancelInvoke("Activate");
        }

        private void Activate()
        {
            if (PlayerController.CurrentPlayer.PlayerHasNoControl())
            {
                return;
            }
            RaycastHit2D near = Physics2D.CircleCast(transform.position, 5, Vector2.zero, 20, LayerMask.GetMask("EnemyEntity"));
            // The burst and the sound play only when the cast hits no EnemyEntity collider.
            if (!near)
            {
                mainParticle.Play();
                flameSound.Play();
            }
        }
    }
}
