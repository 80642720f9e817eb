// Stand-in for Unity: UnityEngine.Events (UnityAction and UnityEvent, whose listeners are invoked for real).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// Listeners are kept as plain delegates and invoked in the order they were added, through
    /// DynamicInvoke over a snapshot of the list.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal List<Delegate> listeners = new List<Delegate>();
        public void RemoveAllListeners() => listeners.Clear();

        /// <summary>A clone keeps the listeners wired to it in the scene, re-pointed at the clone's own objects (Unity's persistent listeners).</summary>
        internal void CopyListeners(UnityEventBase from, Func<object, object> remap)
        {
            foreach (var l in from.listeners)
            {
                object target = remap(l.Target);
                listeners.Add(target == l.Target || target == null ? l : Delegate.CreateDelegate(l.GetType(), target, l.Method));
            }
        }
        internal void Raise(params object[] args)
        {
            foreach (var l in listeners.ToArray())
            {
                try { l.DynamicInvoke(args); }
                catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() => Raise();
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void Invoke(T0 arg0) => Raise(arg0);
    }
}
