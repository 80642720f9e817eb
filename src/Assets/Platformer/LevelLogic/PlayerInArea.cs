/*
 * Raises OnEnter when the player enters this trigger and OnExit when the player leaves it.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Platformer.LevelLogic
{
    public class PlayerInArea : MonoBehaviour
    {
        public UnityEvent OnEnter;
        public UnityEvent OnExit;

        /// <summary>
        /// Keeps the events paired: a second enter without an exit, or an exit without an enter, is
        /// ignored.
        /// </summary>
        private bool isEntered = false;

        void OnTriggerEnter2D(Collider2D collision)
        {
            if(isEntered == false && collision.CompareTag("Player"))
            {
                isEntered = true;
                if (OnEnter != null)
                    OnEnter.Invoke();
            }
        }
        
        void OnTriggerExit2D(Collider2D collision)
        {
            if (isEntered && collision.CompareTag("Player"))
            {
                isEntered = false;
                if (OnExit != null)
                    OnExit.Invoke();
            }
        }
    }
}
