/*
 * Drives one pooled bee: it flies along a path shared by its chunk and fires two shots on the way.
 * BeeController calls AttackAwake once to roll a per-bee fire rate and work out the full-path fly
 * time. BeesPoolManager calls ActivateAttack to place the bee at the first path point, enable it,
 * start the path tween and start shooting. When the tween ends, the bee returns itself to the
 * pool. If the bee flagged as last in its chunk is disabled, it drops a bonus and signals the next
 * attack once per chunk, using the pool's shared flag.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

namespace SpaceFly.Enemies.Bee
{
    public class BeeAttackBehaviour : MonoBehaviour, IAttackBehaviour
    {
        [SerializeField] private Transform shellSpawn;
        /// <summary>
        /// Set by BeesPoolManager.ResetLastBeeInChunk on the bee that will be launched last in a
        /// chunk.
        /// </summary>
        public bool isLastInChunk;

        private BeesPoolManager beesPoolManager;
        private SpriteRenderer spriteRenderer;

        private Vector3[] path;

        private float fireRate;
        private float flyTime;
        private float movementSpeed;

        private bool isReadyToAttack;

        public void AttackAwake(float fireRate, float movementSpeed)
        {
            // The rate is randomised by ±2/3 of itself. For example, fireRate 6 gives a delta of
            // 4, so each bee rolls between 2 and 10.
            float fireRateDelta = fireRate / 3 * 2;
            this.fireRate = Random.Range(fireRate - fireRateDelta, fireRate + fireRateDelta);
            this.movementSpeed = movementSpeed;
            // movementSpeed is the share of the path covered per second. At 0.14 the whole path
            // takes 1/0.14, about 7.14 s.
            flyTime = 1 / this.movementSpeed;
        }

        public void AttackOnEnable()
        {
            AudioController.PlaySound(Random.value <= 0.5f ? "prilet_korablya_protivnica" : "zvuk_proletaushego_korablya_random", AudioController.StreamGroup.FX, 0.85f);
        }

        public void AttackStart()
        {
            beesPoolManager = transform.parent.GetComponent<BeesPoolManager>();
        }

        public void AttackOnDisable()
        {
            transform.DOKill();
            // Runs both when the bee is shot down and when it finishes its path, so the bonus and
            // next-attack signal come from the last bee either way.
            if (isLastInChunk)
            {
                if (GameController.SpaceFlyController.instance)
                {
                    GameController.SpaceFlyController.instance.ActivateBonus(transform.position);
                    // The pool may not be cached yet if Start has not run, so it is looked up from
                    // the parent again here.
                    if (!beesPoolManager)
                    {
                        beesPoolManager = transform.parent.GetComponent<BeesPoolManager>();
                    }
                    try
                    {
                        if (!beesPoolManager.isNextAttackSignalSent)
                        {
                            beesPoolManager.isNextAttackSignalSent = true;
                            GameController.SpaceFlyController.instance.nextAttack = true;
                        }
                    }
                    catch (System.NullReferenceException e)
                    {
                        Debug.LogError("Catch return : \n" + e);
                        // If the pool still cannot be reached, the next attack is signalled anyway
                        // so the wave sequence goes on.
                        GameController.SpaceFlyController.instance.nextAttack = true;
                    }
                }
                else if (GameController.SpaceFlyComicsController.instance)
                {
                    if (!beesPoolManager.isNextAttackSignalSent)
                    {
                        beesPoolManager.isNextAttackSignalSent = true;
                        GameController.SpaceFlyComicsController.instance.nextAttack = true;
                    }
                }
                
                SpaceShipController.Instance.PlayJoySound();
            }
        }

        public void ActivateAttack(Vector3[] path)
        {
            this.path = path;

            // The bee is moved before it is enabled, so it appears at the path start.
            transform.position = new Vector2(this.path[0].x, this.path[0].y);
            
            gameObject.SetActive(true);

            StartArcMoving();

            StopCoroutine(MakeShots());
            StartCoroutine(MakeShots());
        }

        public bool GetIsReadyToAttack()
        {
            return isReadyToAttack;
        }

        private void StartArcMoving()
        {
            transform.DOKill();
            // Catmull-Rom spline with Sidescroller2D facing and a linear ease, so speed along the
            // path stays constant. The earlier DOKill removes any tween left from a previous run.
            transform.DOPath(path, flyTime, PathType.CatmullRom, PathMode.Sidescroller2D, 10).SetLookAt(0.01f).SetEase(Ease.Linear).OnComplete(delegate
            {
                beesPoolManager.DeactivateBee(transform);
            });
        }

        private IEnumerator MakeShots()
        {
            int numberOfShots = 2;
            for (int i = 0; i < numberOfShots; i++)
            {
                // Each of the two shots waits flyTime/fireRate. For example, 7.14 s / 6 is about
                // 1.19 s, so both shots fall early in the flight.
                yield return new WaitForSeconds(flyTime / fireRate);

                EnemyShellsPoolManager.Instance.ActivateShell(shellSpawn.position, Vector2.left);
                AudioController.PlaySound("vistrel_protivnic", AudioController.StreamGroup.FX, 0.75f);
            }
        }

        /// <summary>
        /// Unity raises these when any renderer on this object becomes visible or invisible to a
        /// camera, so readiness follows on-screen status.
        /// </summary>
        private void OnBecameVisible()
        {
            isReadyToAttack = true;
        }

        private void OnBecameInvisible()
        {
            isReadyToAttack = false;
        }

        public void AttackFixedUpdate()
        {
        }
    }
}
