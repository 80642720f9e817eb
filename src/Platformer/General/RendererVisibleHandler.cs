/*
 * Switches off work for objects no camera sees. Unity's OnBecameInvisible and OnBecameVisible
 * callbacks turn the SkeletonRenderer and Animator off and on, and forward the change to an
 * IVisibleHandler on the parent; each of these parts is controlled by its own flag. Awake looks up
 * only the components whose flags are set. After 1.5 s, SleepIfInvisible puts an object that is
 * still off-screen into the invisible state.
 */
using Platformer.Attack;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Platformer
{
    public class RendererVisibleHandler : MonoBehaviour
    {
        public bool toggleSpineValidByVisible = true;
        public bool toggleAnimator = true;
        public bool toggleParentVisibleHandler;

        protected IVisibleHandler iVisibleHandler;
        protected SkeletonRenderer skeletonRenderer;
        protected Animator animator;

        protected void Awake()
        {
            if (toggleSpineValidByVisible)
            {
                skeletonRenderer = GetComponent<SkeletonRenderer>();
            }

            if (toggleAnimator)
            {
                animator = GetComponent<Animator>();
            }

            if (toggleParentVisibleHandler)
            {
                // Reads transform.parent directly, so this flag expects the object to have a
                // parent.
                iVisibleHandler = transform.parent.GetComponent<IVisibleHandler>();
                if (iVisibleHandler == null)
                {
                    // Clearing the flag when no handler is found stops the callbacks from calling
                    // into a null handler.
                    toggleParentVisibleHandler = false;
                }
            }

            // Invoked by name, so renaming SleepIfInvisible silently stops this check.
            Invoke("SleepIfInvisible", 1.5f);
        }

        #region To setup
        protected void OnBecameInvisible()
        {
            if (toggleSpineValidByVisible)
            {
                skeletonRenderer.enabled = false;
            }

            if (toggleParentVisibleHandler)
            {
                iVisibleHandler.BecameInvisible();
            }

            if (toggleAnimator)
            {
                animator.enabled = false;
            }
        }

        protected void OnBecameVisible()
        {
            if (toggleSpineValidByVisible)
            {
                skeletonRenderer.enabled = true;
            }

            if (toggleParentVisibleHandler)
            {
                iVisibleHandler.BecameVisible();
            }

            if (toggleAnimator)
            {
                animator.enabled = true;
            }
        }
        #endregion

        protected void SleepIfInvisible()
        {
            // Expects a Renderer on this object, which the visibility callbacks depend on anyway.
            if (!GetComponent<Renderer>().isVisible)
            {
                OnBecameInvisible();
            }
        }
    }
}
