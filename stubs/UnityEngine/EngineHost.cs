// Stand-in for Unity: the engine's player loop. EngineHost is the stand-in's own entry point, not Unity API:
// the host (the player or a test) registers scene builders, loads a scene and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        /// <summary>
        /// Frame hands this fixed length to Time.BeginFrame, so every frame is as long as every
        /// other whatever real time passes; Unity measures each frame's real length.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float time, float rate)> invokes = new List<(MonoBehaviour, string, float, float)>();
        static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        static readonly Dictionary<string, (Action build, int index)> scenes = new Dictionary<string, (Action, int)>();
        static readonly List<Action> frameHooks = new List<Action>();
        static string pendingScene;
        internal static bool Loading;
        static float fixedAccumulator;
        internal static int CurrentSceneHandle { get; private set; }
        internal static Scene ActiveScene { get; private set; } = new Scene("", -1, 0);

        // ---- registry ----
        internal static void Register(GameObject go) => gameObjects.Add(go);
        internal static IEnumerable<GameObject> GameObjects() => gameObjects.Where(g => !g.destroyed).ToArray();
        internal static void RegisterBehaviour(MonoBehaviour mb) => behaviours.Add(mb);
        internal static void QueueStart(MonoBehaviour mb) => pendingStarts.Add(mb);
        /// <summary>Runs an engine module's work once a frame, after LateUpdate (physics sends its own messages in fixed steps).</summary>
        internal static void AddFrameHook(Action hook) => frameHooks.Add(hook);
        internal static event Action FixedStep;

        // ---- scenes ----
        /// <summary>Registers the builder that makes a scene's objects; buildIndex is the scene's place in the build.</summary>
        public static void RegisterScene(string name, Action builder, int buildIndex = -1) => scenes[name] = (builder, buildIndex);
        public static bool HasScene(string name) => scenes.ContainsKey(name);
        internal static void RequestScene(string name)
        {
            if (!scenes.ContainsKey(name)) throw new ArgumentException($"Scene '{name}' couldn't be loaded because it has not been added to the build settings.");
            pendingScene = name;
        }

        /// <summary>Loads a scene at once: the current scene's objects go (all but DontDestroyOnLoad ones), the builder makes the new ones.</summary>
        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out var scene)) throw new ArgumentException($"Scene '{name}' is not registered.");
            pendingScene = null;
            // As Unity unloads a scene: every object is disabled first (OnDisable), then all are destroyed (OnDestroy).
            var unloaded = GameObjects().Where(g => g.transform.parent == null && !g.dontDestroyOnLoad && !g.isPrefabAsset).ToArray();
            foreach (var go in unloaded)
            {
                foreach (var part in go.GetComponentsInChildren<Transform>(true)) part.gameObject.dying = true;
                if (go.activeInHierarchy) go.Deactivate();
            }
            foreach (var go in unloaded) if (!go.destroyed) DestroyHierarchy(go);
            destroyQueue.RemoveAll(d => d.obj.destroyed);
            CurrentSceneHandle++;
            ActiveScene = new Scene(name, scene.index, CurrentSceneHandle);
            // As when Unity reads a scene file: the objects are all made first, then woken (Awake, OnEnable).
            Loading = true;
            try { scene.build(); }
            finally { Loading = false; }
            foreach (var go in GameObjects().Where(g => g.sceneHandle == CurrentSceneHandle && g.transform.parent == null))
                if (go.activeInHierarchy) go.Activate();
            SceneManager.RaiseSceneLoaded(ActiveScene);
        }

        /// <summary>A GameObject that is a prefab: a template for Instantiate that is not in the scene and receives no messages.</summary>
        public static GameObject Prefab(string name) => new GameObject(name) { isPrefabAsset = true };

        // ---- the frame ----
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (int i = 0; i < frames; i++) Frame();
        }

        public static void Frame()
        {
            Time.BeginFrame(FrameTime);
            Input.BeginFrame();
            RunStarts();
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f && Time.fixedDeltaTime > 0f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Time.fixedTime += Time.fixedDeltaTime;
                RunLoop(0);
                FixedStep?.Invoke();
                RunStarts();
                Resume(c => c.waiting is WaitForFixedUpdate);
                Time.inFixedStep = false;
            }
            ProcessTouch();
            RunLoop(1);
            RunStarts();
            RunInvokes();
            Resume(c => c.steppedFrame != Time.frameCount && c.waiting switch
            {
                WaitForSeconds _ => Time.time >= c.resumeAt,
                WaitForFixedUpdate _ => false,
                WaitForEndOfFrame _ => false,
                CustomYieldInstruction y => !y.keepWaiting,
                _ => true,
            });
            RunLoop(2);
            foreach (var hook in frameHooks.ToArray()) hook();
            Resume(c => c.waiting is WaitForEndOfFrame);
            RunDestroys();
            Input.EndFrame();
            if (pendingScene != null) LoadScene(pendingScene);
        }

        // As Unity's delayed calls, first in each of their passes: at the frame's start, after each fixed step's physics, after Update.
        static void RunStarts()
        {
            while (pendingStarts.Count > 0)
            {
                var batch = pendingStarts.ToArray();
                pendingStarts.Clear();
                foreach (var mb in batch)
                {
                    mb.startQueued = false;
                    if (mb.started || mb.destroyed) continue;
                    if (mb.isActiveAndEnabled) mb.RunStart();
                }
            }
        }

        static void RunLoop(int which)
        {
            foreach (var mb in behaviours.ToArray())
                if (!mb.destroyed && mb.started && mb.isActiveAndEnabled && mb.HasLoopMessage(which)) mb.RunLoopMessage(which);
        }

        // ---- coroutines ----
        internal static void StartCoroutine(Coroutine co)
        {
            coroutines.Add(co);
            Step(co);
        }

        static void Step(Coroutine co)
        {
            if (co.finished) return;
            co.steppedFrame = Time.frameCount;
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (co.finished) return;
            if (!more) { Finish(co); return; }
            object current = co.routine.Current;
            co.waiting = current;
            switch (current)
            {
                case WaitForSeconds w: co.resumeAt = Time.time + w.seconds; break;
                case Coroutine child:
                    if (child.finished) co.waiting = null;
                    else child.parent = co;
                    break;
                case CustomYieldInstruction _: break;
                case IEnumerator nested:
                    var sub = new Coroutine(co.owner, nested, null) { parent = co };
                    co.waiting = sub;
                    coroutines.Add(sub);
                    Step(sub);
                    break;
            }
        }

        static void Finish(Coroutine co)
        {
            co.finished = true;
            coroutines.Remove(co);
            Coroutine parent = co.parent;
            if (parent != null && !parent.finished && parent.waiting == co) Step(parent);
        }

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (var co in coroutines.ToArray())
                if (!co.finished && !(co.waiting is Coroutine) && ready(co)) Step(co);
        }

        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (var co in coroutines.Where(which).ToArray())
            {
                co.finished = true;
                coroutines.Remove(co);
            }
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate) =>
            invokes.Add((owner, method, Time.time + delay, rate));
        internal static void CancelInvokes(MonoBehaviour owner, string method) =>
            invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        internal static bool IsInvoking(MonoBehaviour owner, string method) =>
            invokes.Any(i => i.owner == (object)owner && (method == null || i.method == method));

        static void RunInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (Time.time < inv.time || !invokes.Contains(inv)) continue;
                invokes.Remove(inv);
                if (inv.owner.destroyed) continue;
                if (inv.rate > 0f) invokes.Add((inv.owner, inv.method, inv.time + inv.rate, inv.rate));
                if (!inv.owner.CallMessage(inv.method))
                    Debug.LogError($"Trying to Invoke method: {inv.owner.GetType().Name}.{inv.method} couldn't be called.");
            }
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object obj, float delay) => destroyQueue.Add((obj, Time.time + delay));

        static void RunDestroys()
        {
            foreach (var d in destroyQueue.ToArray())
            {
                if (d.obj.destroyed) { destroyQueue.Remove(d); continue; }
                if (Time.time < d.time - 1e-6f) continue;
                destroyQueue.Remove(d);
                DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    foreach (var part in go.GetComponentsInChildren<Transform>(true)) part.gameObject.dying = true;
                    if (go.activeInHierarchy) go.Deactivate();
                    DestroyHierarchy(go);
                    go.transform.SetParentSilently(null);
                    break;
                case Transform t:
                    DestroyNow(t.gameObject);
                    break;
                case Component c:
                    if (c.gameObject.activeInHierarchy) c.Deactivate();
                    c.destroyed = true;
                    c.Destroyed();
                    c.gameObject.RemoveComponent(c);
                    Forget(c);
                    break;
                default:
                    // Any other Object, such as a ScriptableObject, is only marked destroyed and
                    // gets no OnDestroy, whereas Unity sends OnDestroy to a ScriptableObject that
                    // is destroyed.
                    obj.destroyed = true;
                    break;
            }
        }

        static void DestroyHierarchy(GameObject go)
        {
            go.destroyed = true;
            foreach (var c in go.components.ToArray())
            {
                c.destroyed = true;
                c.Destroyed();
                Forget(c);
            }
            foreach (Transform child in go.transform.Children()) DestroyHierarchy(child.gameObject);
            gameObjects.Remove(go);
        }

        static void Forget(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            behaviours.Remove(mb);
            pendingStarts.Remove(mb);
            invokes.RemoveAll(i => i.owner == (object)mb);
        }

        /// <summary>Drops every object, clears PlayerPrefs in memory and sets time back to 0.</summary>
        public static void Reset()
        {
            foreach (var go in gameObjects.ToArray()) if (go.transform.parent == null && !go.destroyed) DestroyNow(go);
            gameObjects.Clear(); behaviours.Clear(); pendingStarts.Clear(); coroutines.Clear();
            invokes.Clear(); destroyQueue.Clear();
            pendingScene = null;
            touchPressed = null;
            fixedAccumulator = 0f;
            ActiveScene = new Scene("", -1, ++CurrentSceneHandle);
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            Application.internetReachability = NetworkReachability.NotReachable;
            ResetHooks?.Invoke();
        }
        internal static event Action ResetHooks;
    }
}
