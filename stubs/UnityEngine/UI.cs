// Stand-in for Unity's UI (UnityEngine.UI: Graphic, Image, Text, Selectable, Button, Toggle, Slider, InputField, Dropdown,
// GridLayoutGroup, GraphicRaycaster) and the UI types of UnityEngine (Canvas, CanvasGroup, RectTransformUtility,
// GUI, GUIStyle, TextAnchor, Font). Nothing is drawn: the components hold their state, UnityEvents invoke their listeners,
// and the raycaster tests the screen rects of the graphics. Pointer events come from the host (EngineHost.Click, in EventSystems.cs).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    /// <summary>
    /// Only UpperLeft exists here, whereas Unity's TextAnchor has nine values.
    /// </summary>
    public enum TextAnchor { UpperLeft }

    /// <summary>A root canvas in screen space drives its RectTransform to cover the screen, as Unity does.</summary>
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera;
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;

        internal Canvas Root
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                    if (t.GetComponent<Canvas>() is Canvas c) root = c;
                return root;
            }
        }

        /// <summary>The camera that maps this canvas to the screen; null when its root is an overlay.</summary>
        internal Camera EventCamera
        {
            get
            {
                Canvas root = Root;
                if (root.renderMode == RenderMode.ScreenSpaceOverlay || root.renderMode == RenderMode.ScreenSpaceCamera && root.worldCamera == null)
                    return null;
                return root.worldCamera != null ? root.worldCamera : Camera.main;
            }
        }

        internal void Layout()
        {
            if (Root != this || renderMode == RenderMode.WorldSpace || !(transform is RectTransform rt)) return;
            float w = Screen.width, h = Screen.height, scale;
            Camera cam = EventCamera;
            if (cam == null)
            {
                rt.position = new Vector3(w / 2f, h / 2f, 0f);
                rt.rotation = Quaternion.identity;
                scale = rt.localScale.x != 0f ? rt.localScale.x : 1f;
            }
            else
            {
                // The plane sits a fixed 100 units in front of the camera; Unity places it at the
                // canvas's planeDistance, which defaults to 100 but can be changed.
                Vector3 lo = cam.ScreenToWorldPoint(new Vector3(0f, 0f, 100f)), hi = cam.ScreenToWorldPoint(new Vector3(w, h, 100f));
                rt.position = (lo + hi) * 0.5f;
                rt.rotation = cam.transform.rotation;
                scale = (hi.x - lo.x) / w;
                rt.localScale = new Vector3(scale, scale, scale);
            }
            rt.sizeDelta = new Vector2(w / scale, h / scale);
        }

        internal override void OnEngineEnable() => Layout();
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;

        internal static bool AllowsRaycasts(GameObject go) => !Blocked(go, g => !g.blocksRaycasts);
        internal static bool AllowsInteraction(GameObject go) => !Blocked(go, g => !g.interactable);
        /// <summary>
        /// The walk always runs to the root, because there is no ignoreParentGroups here to stop it
        /// at a group as Unity's CanvasGroup does.
        /// </summary>
        static bool Blocked(GameObject go, Func<CanvasGroup, bool> blocks)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                    if (g.enabled && blocks(g)) return true;
            return false;
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            Vector3 origin, dir;
            if (cam == null) { origin = new Vector3(screenPoint.x, screenPoint.y, -100f); dir = Vector3.forward; }
            else
            {
                origin = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
                dir = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 1f)) - origin;
            }
            Vector3 normal = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(dir, normal);
            if (Mathf.Abs(denom) < 1e-6f) return false;
            float t = Vector3.Dot(rect.position - origin, normal) / denom;
            if (t < 0f) return false;
            worldPoint = origin + dir * t;
            return true;
        }

        /// <summary>The rect's size: sizeDelta plus the share of the parent's size that its anchors span.</summary>
        internal static Vector2 Size(RectTransform rt)
        {
            Vector2 size = rt.sizeDelta;
            if (rt.parent is RectTransform parent && rt.anchorMin != rt.anchorMax) size += Vector2.Scale(rt.anchorMax - rt.anchorMin, Size(parent));
            return size;
        }

        /// <summary>The rect's bounds in screen pixels, through the camera of its canvas (none for an overlay).</summary>
        internal static Rect ScreenRect(RectTransform rt)
        {
            Canvas canvas = rt.GetComponentInParent<Canvas>();
            canvas?.Root.Layout();
            Camera cam = canvas?.EventCamera;
            Vector2 size = Size(rt), p = rt.pivot;
            float x0 = -p.x * size.x, y0 = -p.y * size.y, x1 = x0 + size.x, y1 = y0 + size.y;
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = -min;
            foreach (var corner in new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y0), new Vector3(x1, y1) })
            {
                Vector3 world = rt.TransformPoint(corner);
                Vector2 s = cam == null ? (Vector2)world : (Vector2)cam.WorldToScreenPoint(world);
                min = Vector2.Min(min, s); max = Vector2.Max(max, s);
            }
            return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
        }
    }

    public class Font : Object { }

    /// <summary>Immediate-mode GUI: nothing is drawn.</summary>
    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style) { }
    }

    [Serializable]
    public sealed class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    [Serializable]
    public sealed class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            font = other.font; fontSize = other.fontSize; alignment = other.alignment;
            normal = new GUIStyleState { textColor = other.normal.textColor };
        }
        public Font font { get; set; }
        public int fontSize { get; set; }
        public TextAnchor alignment { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        float fill = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }

    public class Text : Graphic
    {
        string content = "";
        public string text { get => content; set => content = value ?? ""; }
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color disabledColor { get; set; }
        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = new Color32(255, 255, 255, 255),
            disabledColor = new Color32(200, 200, 200, 128),
        };
    }

    /// <summary>Takes the pointer's down and up, so that a parent's down handler does not take a press meant for it.</summary>
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public bool interactable { get; set; } = true;
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        public Graphic targetGraphic { get; set; }

        /// <summary>Interactable, and no enabled CanvasGroup on it or above it says otherwise.</summary>
        public virtual bool IsInteractable() => interactable && CanvasGroup.AllowsInteraction(gameObject);
        /// <summary>
        /// Empty here; in Unity a left-button down also marks the selectable as pressed and, when
        /// its navigation allows, selects it.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button clicks here, whereas Unity's Button reacts to the left button
            // only.
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        bool on;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        /// <summary>Setting a new value raises onValueChanged.</summary>
        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(on);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // As with Button, any pointer button toggles here, whereas Unity's Toggle takes the
            // left button only.
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        float current;
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        /// <summary>Clamped to [minValue, maxValue]; a new value raises onValueChanged.</summary>
        public float value
        {
            get => current;
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (current == v) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        string content = "";
        public string text { get => content; set => content = value ?? ""; }
    }

    public class Dropdown : Selectable
    {
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [Serializable]
        public class OptionData
        {
            public OptionData(string text) => this.text = text;
            public string text { get; set; }
        }

        int selected;
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        /// <summary>Clamped to the options; a new value raises onValueChanged.</summary>
        public int value
        {
            get => selected;
            set
            {
                if (value == selected || options.Count == 0) return;
                selected = Mathf.Clamp(value, 0, options.Count - 1);
                onValueChanged.Invoke(selected);
            }
        }
        public void AddOptions(List<OptionData> options) => this.options.AddRange(options);
        public void ClearOptions()
        {
            options.Clear();
            selected = 0;
        }
    }

    public class GridLayoutGroup : UIBehaviour
    {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; }
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : UIBehaviour
    {
        /// <summary>Adds the graphics of this canvas under the pointer: active and enabled, raycastTarget, not under a
        /// CanvasGroup that blocks raycasts, whose screen rect holds the position; the topmost (last drawn) first.</summary>
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas == null) return;
            Graphic[] graphics = canvas.GetComponentsInChildren<Graphic>();
            for (int i = graphics.Length - 1; i >= 0; i--)
            {
                Graphic g = graphics[i];
                if (!g.isActiveAndEnabled || !g.raycastTarget || g.rectTransform == null) continue;
                if (g.GetComponentInParent<Canvas>() != canvas || !CanvasGroup.AllowsRaycasts(g.gameObject)) continue;
                // Only the screen rect is tested; Unity's Graphic.Raycast also asks the raycast
                // filters on the graphic and its parents, such as masks and an Image's alpha
                // threshold, which can turn a hit away.
                if (!RectTransformUtility.ScreenRect(g.rectTransform).Contains(eventData.position)) continue;
                // The depth is the graphic's index in hierarchy order, not the render depth Unity
                // takes from the canvas renderer.
                resultAppendList.Add(new RaycastResult { gameObject = g.gameObject, depth = i, screenPosition = eventData.position });
            }
        }
    }
}
