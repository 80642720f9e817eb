/*
 * Base for effects that fire at random intervals. Start launches an endless coroutine by name,
 * which waits about delayTime seconds, holds while the subclass reports inactive, then runs the
 * subclass's blink.
 */
using UnityEngine;
using System.Collections;

namespace Platformer.Background
{
    public abstract class BlinkingCore : MonoBehaviour
    {

        #region Fields
        [SerializeField]
        protected float delayTime = 6f;

        #endregion

        #region HERO

        private void Start()
        {
            StartCoroutine("ShowContent");
        }

        #endregion
        #region Logic
        protected IEnumerator ShowContent()
        {
            while (true)
            {
                // With the default 6 s, each wait falls between 4.5 and 7.5 s.
                yield return new WaitForSeconds(delayTime + Random.Range(-1.5f, 1.5f));
                // WaitUntil polls IsActive every frame until it returns true.
                if (!IsActive())
                    yield return new WaitUntil(IsActive);
                BlinkingContent();
            }
            
        }

        protected abstract void BlinkingContent();
        protected abstract bool IsActive();
        #endregion
    }
}
