/*
 * A pooled homing rocket. Activate places it beside the player and enables it. Apply starts
 * Movement, which launches the rocket upward with a random tilt and turns it toward the target for
 * up to 1.5 s. It then fires the engine and pushes toward the target every physics step, with a
 * sine wobble, until the target dies, horizontal speed stops, or the target is within about 4.8
 * units. After that the rocket coasts 1.5 s and deactivates. A trigger with Ground or Enemy first
 * damages the area, then deactivates the rocket. Only trigger contact deals damage; ending by
 * timeout explodes without it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace Platformer.Attack
{
    [RequireComponent(typeof(Rigidbody2D))]
    public class RocketMovement : MonoBehaviour, IBombAttack, IElementInPool, INowAliveHandler
    {
        public LayerMask attackLayer;
        private Rigidbody2D rigidbody2D;
        public float radiusInjury;

        public float damage = 10;
        public float stunningDuration = 3;

        [SerializeField] private ParticleSystem engineParticle;

        public SpriteRenderer mainRenderer;
        public ParticleSystem explosionParticle;
        public AudioClip explosionSound;

        /// <summary>
        /// True from Activate until DelayDestroy.
        /// </summary>
        private bool isAlive;
        /// <summary>
        /// Set from Activate's isAgression. It decides whether explosion sound and camera shake
        /// play.
        /// </summary>
        private bool isPlayExplosion;
        /// <summary>
        /// Set by Deactivate so the rocket ignores further triggers.
        /// </summary>
        private bool isDetanate;

        private void Awake()
        {
            rigidbody2D = GetComponent<Rigidbody2D>();
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (isDetanate)
                return;

            if (collision.gameObject.CompareTag("Ground") || collision.gameObject.CompareTag("Enemy"))
            {
                AttackArea();
                Deactivate();
            }
        }

        private void TryStunnedTarget(Collider2D targetInArea)
        {
            var stunningComponent = targetInArea.GetComponent<IStunningHandller>();
            if (stunningComponent != null)
            {
                stunningComponent.ShowStunnedEffect();
                stunningComponent.SetStunned(stunningDuration);

                var rigidBodyHit = stunningComponent.rigidbody2D;
                if (rigidBodyHit)
                {
                    float sign = transform.position.x < targetInArea.transform.position.x ? 1 : -1;
                    // Knocks the target away from the rocket horizontally. Example: mass 2 gives
                    // an impulse of (±14, 14).
                    var impulse = new Vector2(sign * 7, 7) * rigidBodyHit.mass;
                    rigidBodyHit.AddForce(impulse, ForceMode2D.Impulse);
                }
            }
        }

        private void AttackArea()
        {
            var hit = Physics2D.OverlapCircleAll(transform.position, radiusInjury, attackLayer);
            if (hit.Length > 0)
            {
                // Collects entity IDs so an entity with several colliders in the radius is damaged
                // and stunned once.
                List<int> uniqueInstanceID = new List<int>();
                BombshellAttack.BombAttackComponent bombAttackComponent = new BombshellAttack.BombAttackComponent();
                foreach (var item in hit)
                {
                    var entity = item.GetComponent<ITakeDamageHandler>();
                    if (entity != null)
                    {
                        var itemInstanceID = entity.GetUniqueID();
                        if (!uniqueInstanceID.Contains(itemInstanceID))
                        {
                            uniqueInstanceID.Add(itemInstanceID);
                            entity.TakeDamage(damage, bombAttackComponent);
                            if (entity.IsDied)
                                continue;
                            TryStunnedTarget(item);
                        }
                    }
                }
            }
        }

        private void DelayDestroy()
        {
            // Marks the rocket free for reuse after the explosion linger.
            gameObject.SetActive(false);
            isAlive = false;
        }

        private IEnumerator Movement(ITargetForBomb target)
        {
            //Defined explosion direction
            float randomDirX = Random.Range(-0.5f, 0.5f);
            rigidbody2D.rotation = -90;
            // The sideways part is in [-0.5, 0.5] and the upward part is 1 minus its size.
            // Example: 0.3 gives (0.3, 0.7), which is then scaled by 5–7 and by mass.
            var directionStart = new Vector2(randomDirX, 1 - Mathf.Abs(randomDirX));
            Vector3 childForce = directionStart * Random.Range(5f, 7f) * rigidbody2D.mass;
            rigidbody2D.AddForce(childForce, ForceMode2D.Impulse);
            // A short wait lets the launch impulse act before turning starts.
            yield return new WaitForSeconds(0.02f);

            //Set target angle
            float angle = transform.position.Angle360(target.GetPositionForAttack()) - 180;
            //Set time for coroutine
            float timeExit = Time.time + 1.5f;
            // Turns at most 8° per fixed step until within 3° of the target angle or 1.5 s pass.
            // Example: a 180° turn takes about 23 steps.
            while (Mathf.Abs(rigidbody2D.rotation - angle) > 3 && timeExit > Time.time)
            {
                UpdateAngleRotate(angle);
                yield return new WaitForFixedUpdate();
            }
            rigidbody2D.angularVelocity = 0;
            engineParticle.Play();

            //Set direction ieration base on target
            Vector2 direction = target.GetPositionForAttack() - transform.position;
            // The frequency of the sine wobble, fixed for this flight.
            float randomOffset = Random.Range(0.5f, 5);

            // The launch velocity is cleared so the flight impulse sets the path alone.
            rigidbody2D.velocity = Vector2.zero;
            //Start flight to target
            rigidbody2D.AddForce(direction.normalized * 20f, ForceMode2D.Impulse);
            do
            {
                yield return new WaitForFixedUpdate();

                UpdateAngleRotate(transform.position.Angle360ByDir(direction) - 180);
                //change height for effect s sine wave
                var force = (direction.normalized + Vector2.up * (Mathf.Sin(Time.time * randomOffset) - 0.5f) * 0.4f) * 15;
                rigidbody2D.AddForce(force);

                //wait target sqrMag > 23, if target died break while
            } while (IsMoveToTarget(ref direction, target));
            rigidbody2D.angularVelocity = 0;

            // The rocket keeps flying on momentum for 1.5 s before it deactivates.
            yield return new WaitForSeconds(1.5f);
            Deactivate();
        }

        private void UpdateAngleRotate(float angle)
        {
            // Caps the turn at 8° per call.
            rigidbody2D.MoveRotation(Mathf.MoveTowards(rigidbody2D.rotation, angle, 8f));
        }


        public void Apply(ITargetForBomb target, RaycastHit2D targetHit)
        {
            StartCoroutine(Movement(target));
        }


        private bool IsMoveToTarget(ref Vector2 direction, ITargetForBomb target)
        {
            if (target.IsDied)
                return false;

            // Exactly zero horizontal velocity ends the flight at once with a deactivation.
            if (rigidbody2D.velocity.x == 0)
            {
                Debug.LogError("IsMoveToTarget STOP!");
                Deactivate();
                return false;
            }

            // direction is updated by reference, so the next step steers toward the target's
            // current position.
            direction = target.GetPositionForAttack() - transform.position;
            return direction.sqrMagnitude > 23;
        }

        public bool IsNowAlive()
        {
            return isAlive;
        }

        public void Activate(Vector3 spawnPosition, bool isAgression = false)
        {
            isAlive = true;
            isDetanate = false;
            isPlayExplosion = isAgression;
            gameObject.SetActive(true);
            // Offsets x by -0.5 × the player's face direction and raises the rocket by one unit.
            spawnPosition.x -= PlayerController.CurrentPlayer.GetPlayerFaceDirection() * 0.5f;
            spawnPosition.y++;
            rigidbody2D.position = spawnPosition;
            rigidbody2D.freezeRotation = false;
            mainRenderer.enabled = true;
        }

        public void Deactivate()
        {
            isDetanate = true;
            engineParticle.Stop();
            // Ends Movement so no further forces are applied after detonation.
            StopAllCoroutines();
            rigidbody2D.velocity = Vector2.zero;
            rigidbody2D.freezeRotation = true;
            if (isPlayExplosion)
            {
                AudioPlatformer.Instance.PlaySoundShortAtPoint(explosionSound, AudioPlatformer.AudioGroups.Effect, transform.position);
                Camera.main.GetComponent<CameraPlatformer>().ShakeExplosion(transform.position, 3);
            }
            // The explosion particles play whether or not the sound and shake were enabled.
            explosionParticle.Play();
            mainRenderer.enabled = false;


            // The object is disabled 0.5 s later so the particles can show.
            Invoke("DelayDestroy", 0.5f);
        }

        public GameObject GetInstance()
        {
            return gameObject;
        }

        public string GetDistinctive()
        {
            return "Rockets object";
        }

        public void SetSpecificParams(object component)
        {

        }
    }
}
