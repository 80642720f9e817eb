// Stand-in for Unity: Component, Behaviour and MonoBehaviour (messages called by name, coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] GameObject owner;
        [NonSerialized] internal bool awoken;

        internal void Attach(GameObject go) => owner = go;
        public GameObject gameObject => owner;
        public Transform transform => owner?.transform;
        public override string name { get => owner != null ? owner.name : base.name; set { if (owner != null) owner.name = value; } }
        public string tag { get => owner.tag; set => owner.tag = value; }
        public bool CompareTag(string t) => owner.CompareTag(t);

        public T GetComponent<T>() => owner.GetComponent<T>();
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();

        // The engine's side of the life cycle: the object became active in the hierarchy, stopped being so, or is destroyed.
        internal virtual void Activate() => awoken = true;
        internal virtual void Deactivate() { }
        internal virtual void Destroyed() { }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (!awoken || !gameObject.activeInHierarchy) return;
                if (value) OnEngineEnable(); else OnEngineDisable();
            }
        }
        public bool isActiveAndEnabled => isEnabled && awoken && gameObject.activeInHierarchy;

        internal override void Activate()
        {
            if (!awoken) { awoken = true; OnEngineAwake(); }
            if (isEnabled && gameObject.activeInHierarchy && !destroyed) OnEngineEnable();
        }
        internal override void Deactivate() { if (isEnabled && awoken) OnEngineDisable(); }
        internal virtual void OnEngineAwake() { }
        internal virtual void OnEngineEnable() { }
        internal virtual void OnEngineDisable() { }
    }

    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
        [NonSerialized] internal bool started, startQueued;
        [NonSerialized] Action update, fixedUpdate, lateUpdate;
        [NonSerialized] bool delegatesMade;

        internal static MethodInfo[] Methods(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsAbstract && !m.ContainsGenericParameters && !list.Any(o => Overrides(o, m))) list.Add(m);
            return methods[(type, name)] = list.ToArray();
        }
        static bool Overrides(MethodInfo derived, MethodInfo baseMethod) =>
            derived.GetBaseDefinition() == baseMethod.GetBaseDefinition() && derived.GetParameters().Length == baseMethod.GetParameters().Length;

        /// <summary>Calls a message by name, as Unity does: the most derived method of that name, with or without the argument.</summary>
        internal bool CallMessage(string name, object arg = null)
        {
            var candidates = Methods(GetType(), name);
            if (candidates.Length == 0) return false;
            // Without an argument (Invoke, a message sent bare) an overload without parameters is the one called.
            MethodInfo m = (arg == null ? candidates.FirstOrDefault(c => c.GetParameters().Length == 0) : null)
                ?? candidates.FirstOrDefault(c => c.GetParameters().Length == 1 && (arg == null || c.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
                ?? candidates.FirstOrDefault(c => c.GetParameters().Length == 0);
            if (m == null) return false;
            object result = Call(m, m.GetParameters().Length == 1 ? new[] { arg } : null);
            // Any message that returns an IEnumerator is run as a coroutine here, Awake and
            // OnEnable included. Unity runs only some messages, such as Start, as coroutines and
            // does not do this for Awake or OnEnable.
            if (result is IEnumerator routine && gameObject.activeInHierarchy) StartCoroutine(routine);
            return true;
        }

        object Call(MethodInfo m, object[] args)
        {
            try { return m.Invoke(this, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }

        void MakeDelegates()
        {
            delegatesMade = true;
            update = MakeDelegate("Update");
            fixedUpdate = MakeDelegate("FixedUpdate");
            lateUpdate = MakeDelegate("LateUpdate");
        }
        Action MakeDelegate(string name)
        {
            var m = Methods(GetType(), name).FirstOrDefault(c => c.GetParameters().Length == 0);
            return m == null ? null : m.ReturnType == typeof(void) ? (Action)Delegate.CreateDelegate(typeof(Action), this, m) : () => m.Invoke(this, null);
        }
        internal void RunLoopMessage(int which)
        {
            if (!delegatesMade) MakeDelegates();
            Action a = which == 0 ? fixedUpdate : which == 1 ? update : lateUpdate;
            if (a == null) return;
            try { a(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }
        internal bool HasLoopMessage(int which)
        {
            if (!delegatesMade) MakeDelegates();
            return (which == 0 ? fixedUpdate : which == 1 ? update : lateUpdate) != null;
        }

        internal override void OnEngineAwake()
        {
            EngineHost.RegisterBehaviour(this);
            CallMessage("Awake");
        }
        internal override void OnEngineEnable()
        {
            CallMessage("OnEnable");
            if (!started && !startQueued) { startQueued = true; EngineHost.QueueStart(this); }
        }
        internal override void OnEngineDisable() => CallMessage("OnDisable");
        internal override void Deactivate()
        {
            base.Deactivate();
            StopAllCoroutines();
        }
        internal override void Destroyed()
        {
            StopAllCoroutines();
            CancelInvoke();
            if (awoken) CallMessage("OnDestroy");
        }
        internal void RunStart()
        {
            started = true;
            CallMessage("Start");
        }

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine(routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Methods(GetType(), methodName).FirstOrDefault(c => c.GetParameters().Length == (value == null ? 0 : 1))
                ?? Methods(GetType(), methodName).FirstOrDefault();
            if (m == null) { Debug.LogError($"Coroutine '{methodName}' couldn't be started!"); return null; }
            var routine = (IEnumerator)Call(m, m.GetParameters().Length == 1 ? new[] { value } : null);
            return routine == null ? null : StartCoroutine(routine, methodName);
        }
        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine, methodName);
            EngineHost.StartCoroutine(co);
            return co;
        }
        public void StopCoroutine(IEnumerator routine) => EngineHost.StopCoroutines(c => c.owner == this && c.routine == routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) EngineHost.StopCoroutines(c => c == routine); }
        public void StopCoroutine(string methodName) => EngineHost.StopCoroutines(c => c.owner == this && c.methodName == methodName);
        public void StopAllCoroutines() => EngineHost.StopCoroutines(c => c.owner == this);

        // ---- Invoke ----
        public void Invoke(string methodName, float time) => EngineHost.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineHost.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => EngineHost.CancelInvokes(this, null);
        public void CancelInvoke(string methodName) => EngineHost.CancelInvokes(this, methodName);
        public bool IsInvoking(string methodName) => EngineHost.IsInvoking(this, methodName);
    }

    // ---- yield instructions ----
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal bool finished;
        internal Coroutine parent;
        internal object waiting;
        internal float resumeAt;
        internal int steppedFrame;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner; this.routine = routine; this.methodName = methodName;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        /// <summary>
        /// The end time is fixed when the instruction is constructed, so time that passes before a
        /// coroutine yields it counts toward the wait. Unity's version starts counting when it is
        /// first waited on.
        /// </summary>
        public WaitForSecondsRealtime(float time) => until = Time.realtimeSinceStartup + time;
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
        public override bool keepWaiting => !predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) => this.predicate = predicate;
        public override bool keepWaiting => predicate();
    }
}
