/*
 * Abstract base for pooled enemies that gathers the pool, update, stun, visibility and death
 * interfaces into one type. It holds the shared inspector fields for the animator, stun effect and
 * anger zone, plus stateLogic, which starts at SearchTarget. Subclasses fill rigidbody2D,
 * statsSystem and rendererHandler in their own Awake. They also keep isAlive current, because
 * IsNowAlive reports it. A timed stun goes through the abstract SetStunned, followed by a delayed
 * CancelStunning.
 */
using System;
using UnityEngine;

namespace Platformer.Enemy
{
    public abstract class EnemyCore : MonoBehaviour, IElemUpdateHandler, IElementInPool, INowAliveHandler, IRequiredUpdateHandler,
                                        IStunningHandller, ITargetForBomb,
                                        IUpdateHandler, IUpdateLogicHandler, IUpdatePhisicHandler, IRendererUpdateHandler, IVisibleHandler, Platformer.Stats.IIsDied
    {
        public bool IsStunned { get; protected set; }
        [SerializeField]
        protected Animator animator;
        [SerializeField]
        protected GameObject stunnedEffect;
        [Header("Area of aggression")]
        [SerializeField]
        protected SpriteRenderer attentionLabel;
        [SerializeField]
        protected bool isRandomOffsetSizeAngerZone;
        [SerializeField]
        protected BoxCollider2D colliderAngerZone;
        /// <summary>
        /// Factor applied to the anger zone on aggro; for example, a 2×1 zone becomes 2.6×1.3.
        /// </summary>
        [SerializeField]
        protected float multiplSizeAngerZone = 1.3f;
        /// <summary>
        /// Size the zone goes back to when the target leaves; subclasses record it.
        /// </summary>
        protected Vector2 defaultSizeAngerZone;
        public float movementSpeed=3f;
        public float damage = 10f;
        protected EnemyStateLogic stateLogic = EnemyStateLogic.SearchTarget;

        public IRendererHandler rendererHandler { get; protected set; }        
        public Rigidbody2D rigidbody2D { get; protected set; }        
        public StatsSystem statsSystem { get; protected set; }
        /// <summary>
        /// Reads statsSystem, so it must be assigned before anything asks for IsDied.
        /// </summary>
        public bool IsDied { get { return statsSystem.IsDied; } }

        /// <summary>
        /// Shows the label in white for one second; HideAttention is invoked by name.
        /// </summary>
        protected void ShowAttention(){
            if(attentionLabel){
                attentionLabel.color = Color.white;
                Invoke("HideAttention", 1);
            }   
        }
        /// <summary>
        /// Cancels any pending timed hide, so an early hide leaves no stale invoke behind.
        /// </summary>
        protected void HideAttention(){
            if(attentionLabel){
                CancelInvoke("HideAttention");
                attentionLabel.color = Color.clear;
            }         
        }

		/// <summary>
		/// A duration of 0 or less schedules no release, so the enemy stays stunned until
		/// CancelStunning is called elsewhere.
		/// </summary>
		public void SetStunned(float duration, bool changeIsKinematic = false)
		{
			SetStunned(changeIsKinematic);
			if(duration>0)
				Invoke("CancelStunning", duration);
		}
        public abstract void SetStunned(bool changeIsKinematic = true);
        public abstract void ShowStunnedEffect();
		public abstract void CancelStunning();

		/// <summary>
		/// Adds the handler to OnPostDied, which runs after OnDied; nothing here removes it.
		/// </summary>
		public void CheckInDieEvent(Action<StatsSystem> methodInEvent){
            statsSystem.OnPostDied += methodInEvent;
        }

        #region  IVisibleHandler
			public abstract void BecameInvisible();
			public abstract void BecameVisible();
		#endregion
        #region  IElementInPool
            public abstract void Activate(bool isAgression = false);
            public abstract void Activate(Vector3 spawnPosition, bool isAgression = false);
            public abstract void Deactivate();
            public GameObject GetInstance(){
				return gameObject;
			}
			public abstract string GetDistinctive();
            public virtual void SetSpecificParams(object component)
			{
			}
            public abstract void SetSpecificParams(float param1, float param2, float param3);
            public bool IsNowAlive()
			{
                return isAlive;
			}
			public virtual void RendererUpdate()
			{
			}
            protected bool isAlive;
			public abstract bool IsRequiredUpdate();
			public abstract void UpdateLogic();
			public abstract void UpdatePhisic();
        
        #endregion

        #region  IElemInScenarioHandler
			public abstract Vector3 GetPositionForAttack();

			/// <summary>
			/// The base version only sets IsNoShadow. EnemyFlyCore overrides it to set IsDie
			/// instead.
			/// </summary>
			public virtual void SetDieAnimation(bool isDie){
                SetNoShadowAnimation(isDie);

            }
            public virtual void SetNoShadowAnimation(bool isEnabled){
                animator.SetBool("IsNoShadow", isEnabled);
            }
		#endregion
    }
}
