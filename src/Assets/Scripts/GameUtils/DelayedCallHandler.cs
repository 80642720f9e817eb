/*
 * Persistent singleton that runs callbacks after a delay as coroutines, in either unscaled or
 * scaled time. Instance creates a handler GameObject on first access when none exists. Each
 * started call returns its Coroutine so that StopDelayedCall can cancel it.
 */
using System.Collections;
using UnityEngine;
using System;

namespace FenveFen {
    public class DelayedCallHandler : MonoBehaviour {

        private static bool debug_mode = true;

        private static DelayedCallHandler instance;

        public static DelayedCallHandler Instance {
            get {
                // AddComponent runs Awake at once, which already registers the new handler;
                // SetInstance then repeats the same assignment.
                if(instance == null) {
                    GameObject handlerObject = new GameObject("DelayedCallHandler");
                    SetInstance(handlerObject.AddComponent<DelayedCallHandler>());
                }
                return instance;
            }
        }

        private static void SetInstance(DelayedCallHandler _instance) {
            instance = _instance;
            DontDestroyOnLoad(instance.gameObject);
        }

        /// <summary>
        /// A second handler logs an error but is neither destroyed nor made the registered
        /// instance.
        /// </summary>
        void Awake() {
            if(instance == null) {
                SetInstance(this);
            } else {
                Debug.LogError("DelayedCallHandler: not allowed multiple instances");
            }
        }

        public static void LogMessage(string message, bool error = false) {
            if(error) {
                Debug.LogError("@ DelayedCallHandler @ " + message);
            } else if(debug_mode) {
                Debug.Log("@ DelayedCallHandler @ " + message);
            }
        }

        // unscaled
        public Coroutine DelayedCall(Action callback, float t) {
            LogMessage("Starting delayed call in " + t + " seconds");
            return StartCoroutine(WaitAndExecute(callback, t));
        }
        IEnumerator WaitAndExecute(Action callback, float t) {
            // Turns the delay into a deadline and polls it every frame, so pausing with timeScale
            // 0 does not hold it back. Example: t = 2 at unscaled time 10 fires on the first frame
            // at or after 12.
            t += Time.unscaledTime;
            while(Time.unscaledTime < t) {
                yield return null;
            }
            LogMessage("Delayed call started");
            callback();
        }

        // scaled
        public Coroutine DelayedCallScaled(Action callback, float t) {
            LogMessage("Starting delayed call in " + t + " seconds");
            return StartCoroutine(WaitAndExecuteScaled(callback, t));
        }
        IEnumerator WaitAndExecuteScaled(Action callback, float t) {
            // WaitForSeconds counts scaled time, so this wait stretches when timeScale is below 1
            // and stalls while it is 0.
            yield return new WaitForSeconds(t);
            LogMessage("Delayed call started");
            callback();
        }

        /// <summary>
        /// Cancelling before the deadline means the callback never runs.
        /// </summary>
        public void StopDelayedCall(Coroutine call) {
            StopCoroutine(call);
        }
        
    }
}
