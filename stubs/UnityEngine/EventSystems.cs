// Stand-in for Unity's event system (UnityEngine.EventSystems): the pointer handler interfaces, the event data, RaycastResult
// and EventSystem. The host sends pointer events through EngineHost (Click, PointerDown, PointerUp, Drag), and a plain
// input module turns the host's finger (EngineHost.Touch/Release) into them; they reach the handlers as Unity's ExecuteEvents sends them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();

        /// <summary>The first enabled EventSystem; null when none is.</summary>
        public static EventSystem current
        {
            get => systems.Count > 0 ? systems[0] : null;
            set
            {
                if (!systems.Remove(value)) return;
                systems.Insert(0, value);
            }
        }

        internal override void OnEngineEnable()
        {
            base.OnEngineEnable();
            systems.Add(this);
        }
        internal override void OnEngineDisable()
        {
            systems.Remove(this);
            base.OnEngineDisable();
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) => this.eventSystem = eventSystem;
        internal EventSystem eventSystem;
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        /// <summary>The camera of the canvas pressed (null for an overlay canvas), else Camera.main.</summary>
        public Camera pressEventCamera { get; internal set; }
        /// <summary>The object that took the press: the down handler, else the click handler.</summary>
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        internal GameObject rawPointerPress;
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public int depth;
        public Vector2 screenPosition;
    }
}

namespace UnityEngine
{
    /// <summary>The host's pointer (stand-in only). A press goes to the handlers as ExecuteEvents does: to every enabled
    /// handler of the interface on the first object, from the target upward, that has one. Nothing reaches a target that is
    /// inactive or under an enabled CanvasGroup with interactable or blocksRaycasts false. UI events need an enabled
    /// EventSystem when the scene has one (a scene without any EventSystem object gets them anyway); the mouse messages
    /// OnMouseDown and OnMouseUpAsButton go to the target's MonoBehaviours in any case.</summary>
    public static partial class EngineHost
    {
        static PointerEventData press;

        /// <summary>A tap on the target, at the centre of its screen rect (or of its position seen by Camera.main):
        /// pointer down (then OnMouseDown), pointer up, click (then OnMouseUpAsButton).</summary>
        public static void Click(GameObject target)
        {
            if (target == null) return;
            Vector2 at = ScreenPointOf(target);
            PointerDown(target, at);
            PointerUp(target, at);
        }

        /// <summary>Presses the pointer on the target: OnPointerDown up the hierarchy, then OnMouseDown on the target.</summary>
        public static void PointerDown(GameObject target, Vector2 screenPosition)
        {
            press = null;
            if (!Reaches(target)) return;
            var data = NewEventData(target, screenPosition);
            if (UiEventsOn())
            {
                data.pointerPress = ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(data)) ?? HandlerOf<IPointerClickHandler>(target);
                data.pointerDrag = HandlerOf<IDragHandler>(target);
            }
            press = data;
            target.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>Releases the pointer over the target: OnPointerUp to the object that took the press, OnPointerClick when
        /// the target's click handler is that object, OnMouseUpAsButton when the target is the one pressed.
        /// Without a press, OnPointerUp goes up the target's hierarchy and nothing else happens.</summary>
        public static void PointerUp(GameObject target, Vector2 screenPosition)
        {
            PointerEventData data = press;
            press = null;
            if (data == null)
            {
                if (!Reaches(target)) return;
                data = NewEventData(target, screenPosition);
                if (UiEventsOn()) ExecuteHierarchy<IPointerUpHandler>(target, h => h.OnPointerUp(data));
                return;
            }
            data.delta = screenPosition - data.position;
            data.position = screenPosition;
            bool over = Reaches(target);
            if (UiEventsOn())
            {
                Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
                if (over && data.pointerPress != null && data.pointerPress == HandlerOf<IPointerClickHandler>(target))
                    Execute<IPointerClickHandler>(data.pointerPress, h => h.OnPointerClick(data));
            }
            if (over && ReferenceEquals(target, data.rawPointerPress))
                target.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>Moves the pressed pointer to screenPosition: OnDrag to the drag handler found at the press
        /// (without a press, to the first drag handler from the target upward).</summary>
        public static void Drag(GameObject target, Vector2 screenPosition, Vector2 delta)
        {
            PointerEventData data = press;
            if (data == null)
            {
                if (!Reaches(target)) return;
                data = NewEventData(target, screenPosition - delta);
                data.pointerDrag = HandlerOf<IDragHandler>(target);
            }
            data.position = screenPosition;
            data.delta = delta;
            if (UiEventsOn()) Execute<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
        }

        static GameObject touchPressed;

        /// <summary>The event system's input module, once a frame before Update: the finger on the screen (Input's touch)
        /// reaches the UI as pointer events. When it touches, pointer down on the topmost raycast target under it (of the
        /// canvases made last first); while it moves, drag; when it lifts, pointer up over what is under it then (a click
        /// when that is the object pressed). Only while an EventSystem is enabled, as Unity's module lives on it.</summary>
        internal static void ProcessTouch()
        {
            if (Input.touchCount == 0) return;
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began)
            {
                touchPressed = EventSystem.current != null ? RaycastUI(touch.position) : null;
                if (touchPressed != null) PointerDown(touchPressed, touch.position);
            }
            else if (touchPressed != null && touch.phase == TouchPhase.Moved) Drag(touchPressed, touch.position, touch.deltaPosition);
            else if (touchPressed != null && touch.phase == TouchPhase.Ended)
            {
                touchPressed = null;
                PointerUp(RaycastUI(touch.position), touch.position);
            }
        }

        static GameObject RaycastUI(Vector2 position)
        {
            var data = new PointerEventData(EventSystem.current) { position = position };
            var hits = new List<RaycastResult>();
            foreach (var raycaster in Object.FindObjectsOfType<UI.GraphicRaycaster>().Reverse())
            {
                if (!raycaster.isActiveAndEnabled) continue;
                raycaster.Raycast(data, hits);
                if (hits.Count > 0) return hits[0].gameObject;
            }
            return null;
        }

        /// <summary>The object at a hierarchy path ("Canvas/Panel/PlayButton"): an active one first (GameObject.Find),
        /// else the object with that full path, else one whose path ends with it; inactive ones too, in every root.</summary>
        public static GameObject FindPath(string path)
        {
            GameObject found = GameObject.Find(path);
            if (found != null) return found;
            string wanted = path.Trim('/');
            var candidates = GameObjects().Where(g => !g.transform.root.gameObject.isPrefabAsset)
                .OrderBy(g => g.activeInHierarchy ? 0 : 1).Select(g => (go: g, path: PathOf(g))).ToArray();
            return candidates.FirstOrDefault(c => c.path == wanted).go
                ?? candidates.FirstOrDefault(c => c.path.EndsWith("/" + wanted)).go;
        }

        static string PathOf(GameObject g) => g.transform.parent == null ? g.name : PathOf(g.transform.parent.gameObject) + "/" + g.name;

        // ---- dispatch, as ExecuteEvents ----
        static bool Reaches(GameObject target) =>
            target != null && target.activeInHierarchy && CanvasGroup.AllowsRaycasts(target) && CanvasGroup.AllowsInteraction(target);

        static bool UiEventsOn() =>
            EventSystem.current != null || !GameObjects().Any(g => g.GetComponent<EventSystem>() != null && !g.transform.root.gameObject.isPrefabAsset);

        static PointerEventData NewEventData(GameObject target, Vector2 screenPosition)
        {
            Canvas canvas = target.GetComponentInParent<Canvas>();
            return new PointerEventData(EventSystem.current)
            {
                pointerId = 0, position = screenPosition, pressPosition = screenPosition, rawPointerPress = target,
                pressEventCamera = canvas != null ? canvas.EventCamera : Camera.main,
            };
        }

        static Vector2 ScreenPointOf(GameObject target)
        {
            if (target.transform is RectTransform rt && target.GetComponentInParent<Canvas>() != null)
                return RectTransformUtility.ScreenRect(rt).center;
            Camera cam = Camera.main;
            return cam != null ? (Vector2)cam.WorldToScreenPoint(target.transform.position) : (Vector2)target.transform.position;
        }

        static T[] Handlers<T>(GameObject go) where T : class =>
            go == null || !go.activeInHierarchy ? new T[0]
                : go.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();

        static GameObject HandlerOf<T>(GameObject root) where T : class
        {
            for (Transform t = root.transform; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Length > 0) return t.gameObject;
            return null;
        }

        static GameObject ExecuteHierarchy<T>(GameObject root, Action<T> call) where T : class
        {
            GameObject go = HandlerOf<T>(root);
            Execute(go, call);
            return go;
        }

        static void Execute<T>(GameObject go, Action<T> call) where T : class
        {
            foreach (var handler in Handlers<T>(go))
            {
                try { call(handler); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
