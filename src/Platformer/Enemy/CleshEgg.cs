/*
 * Egg that hatches once something sets it off. When triggered it plays its death animation,
 * freezes its body and turns off its colliders, and after 0.7 s asks the assigned EnemySpawner to
 * activate one enemy at its position. It then plays a sound and hides itself 2 s later. A hatch
 * starts on contact with the player (when spawnOnCollision is set), on damage while visible, on
 * pool deactivation, or from the 10-second timer that Activate starts. A stun or a Bombshell hit
 * runs the same sequence but spawns no enemy. isWaitSpawn marks an unhatched egg and is read
 * inverted as IsDied.
 */
using UnityEngine;
using System.Collections;
using Platformer.Enemy;

namespace Platformer.Enemy
{
    [RequireComponent(typeof(Rigidbody2D))]
    public class CleshEgg : MonoBehaviour, IElementInPool, INowAliveHandler, IStunningHandller, ITargetForBomb, IVisibleHandler,
                            Platformer.Stats.IIsDied, ITakeDamageHandler
    {
        /// <summary>
        /// Set in the inspector or by SetSpecificParams from the pool; when null, the hatch
        /// sequence still plays but no enemy appears.
        /// </summary>
        [SerializeField]
        EnemySpawner enemySpawner;
        public Animator animator;
        public Collider2D entityCollider;
        public AudioClip spawnEnemySound;
        public bool isWaitSpawn=true, spawnOnCollision;
        public Rigidbody2D rigidbody2D { get; private set; }
        Collider2D colliderTarget;
        /// <summary>
        /// Toggled by BecameVisible and BecameInvisible; damage only hatches the egg while this is
        /// true.
        /// </summary>
        bool isVisible = true;

        void Awake(){
            rigidbody2D = GetComponent<Rigidbody2D>();
            colliderTarget = GetComponent<Collider2D>();
        }

        void Start ()
        {
            // An egg placed with isWaitSpawn off is hidden at start and stays hidden until
            // Activate enables it again.
            if(!isWaitSpawn){
                gameObject.SetActive(false);
            }
            // A random animation offset and start time keep several eggs from idling in sync.
            animator.SetFloat("OffsetAnimation", Random.Range(0f, 0.7f));
            animator.Play("Idle2", 0, Random.Range(0.2f, 1f));
        }

        void OnCollisionEnter2D(Collision2D collision){
            if(spawnOnCollision){
                if(isWaitSpawn){
                    if(collision.gameObject.CompareTag("Player")){
                        // Stopping coroutines first cancels the pending 10-second self-hatch from
                        // Activate, so only this sequence runs.
                        StopAllCoroutines();
                        StartCoroutine(SpawnEnemy(0));
                    }
                }
            }
        }

        /// <summary>
        /// A startDelay of 0 skips the wait entirely. Activate passes 10, so an egg left alone
        /// hatches itself after ten seconds. With isSpawnEntity false, the animation and sound
        /// still play but no enemy is activated.
        /// </summary>
        IEnumerator SpawnEnemy (float startDelay, bool isSpawnEntity = true)
		{
            if(startDelay>0)
                yield return new WaitForSeconds (startDelay);

			animator.SetBool ("IsDie", true);
			// A kinematic body and disabled colliders keep the egg from falling or being hit again
			// during the 0.7 s animation.
			rigidbody2D.isKinematic = true;
			colliderTarget.enabled = false;
            entityCollider.enabled = false;
			// Cleared before the first wait, so IsDied turns true at once and later stun calls
			// skip a second sequence.
			isWaitSpawn = false;
			yield return new WaitForSeconds (0.7f);
            if(isSpawnEntity && enemySpawner){
                // Passes the egg's x and 2f to the spawner's limitPointsForEnemy, then activates
                // one pooled enemy here with the aggression flag set.
                enemySpawner.limitPointsForEnemy.SetNearValue(transform.position.x, 2f);
                enemySpawner.ActivateOne (transform.position, true);
            }
            AudioPlatformer.Instance.PlaySoundShortAtPoint (spawnEnemySound, AudioPlatformer.AudioGroups.Effect, transform.position, 1f);
			// From the trigger to hiding takes 0.7 + 2 = 2.7 s, plus any start delay.
			yield return new WaitForSeconds (2f);
			gameObject.SetActive (false);
        }

        /// <summary>
        /// Reached only through Invoke by name from BecameVisible, so renaming it breaks that
        /// string call.
        /// </summary>
        void SetSecondIdle(){
            animator.SetTrigger("SecondIdleTrigg");
        }

        #region  IElemInScenarioHandler
			public Vector3 GetPositionForAttack(){
                return transform.position;
			}

			/// <summary>
			/// Both arguments are ignored; any stun hatches a waiting egg without spawning an
			/// enemy.
			/// </summary>
			public void SetStunned(float duration, bool changeIsKinematic = false)
			{
				SetStunned(true);
			}
			public void SetStunned(bool changeIsKinematic = true)
			{
				if(isWaitSpawn){
                    isWaitSpawn = false;
					StopAllCoroutines();
					StartCoroutine(SpawnEnemy(0, false));
				}
			}
			public void CancelStunning()
			{
			}
            public void ShowStunnedEffect(){
                    
            }
			/// <summary>
			/// Always false, because a stun hatches the egg instead of holding it.
			/// </summary>
			public bool IsStunned { get { return false; } }


		#endregion
        public bool IsDied { get { 
                return !isWaitSpawn;
            } }
      public int GetUniqueID()
		{
			return gameObject.GetInstanceID ();
		}
        public bool IsCanTakeMeleeDamage
		{
			get
			{
				return false;
			}
		}
        /// <summary>
        /// A Bombshell attack takes the stun path, which spawns no enemy; any other attack hatches
        /// the egg with an enemy. Always returns 0.
        /// </summary>
        public float TakeDamage(float damageAmount, Platformer.Attack.IUniqueAttack attackEffectComponent = null){
            if(isVisible){
                if(attackEffectComponent!=null && attackEffectComponent.AttackType==AttackType.Bombshell){
                    SetStunned(true);
                }else{
                    StopAllCoroutines();
			        StartCoroutine (SpawnEnemy (0));
                }
            }
            return 0f;
        }
        /// <summary>
        /// Any percentage hit hatches the egg with an enemy while it is visible; always returns 0.
        /// </summary>
        public float TakeDamagePercent(float damagePercentMaxHP){
            if(isVisible){
                StopAllCoroutines();
			    StartCoroutine (SpawnEnemy (0));
            }
            return 0f;
        }
        #region  IVisibleHandler
			public void BecameInvisible(){
                isVisible = false;
                CancelInvoke("SetSecondIdle");
            }
			public void BecameVisible(){
                isVisible = true;
                // Plays the second idle after a random delay of 0.5–5 s; BecameInvisible cancels
                // it.
                Invoke("SetSecondIdle", Random.Range(0.5f, 5f));
            }
		#endregion

        #region  IElementInPool
			/// <summary>
			/// Pending invokes and coroutines are cleared only while the egg is still waiting.
			/// StartCoroutine runs up to the 10-second wait at once, so setting isWaitSpawn on the
			/// last line still comes before the coroutine clears it.
			/// </summary>
			public void Activate(Vector3 spawnPosition, bool isAgression = false){
                if(isWaitSpawn){
                    CancelInvoke();
                    StopAllCoroutines();
                }
                gameObject.SetActive(true);
                rigidbody2D.position =spawnPosition;
                colliderTarget.enabled = true;
                rigidbody2D.isKinematic = false;
                animator.SetBool ("IsDie", false);
                animator.SetTrigger("DropTrigg");
                StartCoroutine (SpawnEnemy (10f, true));
                isWaitSpawn = true;
            }

            /// <summary>
            /// A waiting egg hatches with an enemy instead of vanishing at once; an egg that has
            /// already hatched is left alone.
            /// </summary>
            public void Deactivate(){
                if(isWaitSpawn){
                    StartCoroutine(SpawnEnemy(0f, true));
                }
            }

			public GameObject GetInstance(){
				return gameObject;
			}
			public string GetDistinctive(){
				return "CleshEgg";
			}
            /// <summary>
            /// Uses the object's active state, so a hatched egg still counts as alive until its
            /// final 2 s wait ends.
            /// </summary>
            public bool IsNowAlive()
			{return gameObject.activeSelf;
            }
			/// <summary>
			/// The argument is cast to Component, so any other type makes the cast throw.
			/// </summary>
			public void SetSpecificParams (object component)
			{
                enemySpawner = ((Component)component).GetComponent<EnemySpawner>();
			}

        #endregion
    

        
    }
}
