// Stand-in for Unity: Input. The host puts a finger on the screen, lifts it and presses keys (EngineHost setters);
// the touch also drives mouse button 0, as on a device.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// One simulated finger and a set of keys move from the host's pending calls into the frame's
    /// state at BeginFrame, and EndFrame clears began and ended, so a touch and a release made
    /// before the same frame show up as Began in one frame and Ended in the next.
    /// </summary>
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static bool down, began, ended, pendingBegin, pendingRelease;
        static Vector2 position, lastPosition, pendingPosition;
        static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();

        /// <summary>
        /// At most one touch exists here, always finger 0, and the Canceled phase is never
        /// produced.
        /// </summary>
        public static int touchCount => down || ended ? 1 : 0;
        public static Touch GetTouch(int index)
        {
            if (index != 0 || touchCount == 0) throw new System.ArgumentException("Index out of bounds.");
            TouchPhase phase = began ? TouchPhase.Began : ended ? TouchPhase.Ended
                : position != lastPosition ? TouchPhase.Moved : TouchPhase.Stationary;
            return new Touch { fingerId = 0, position = position, deltaPosition = position - lastPosition, phase = phase };
        }
        public static Vector3 mousePosition => position;
        public static bool GetMouseButtonDown(int button) => button == 0 && began;
        public static bool GetMouseButtonUp(int button) => button == 0 && ended;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        internal static void Touch(Vector2 screenPosition)
        {
            if (!down && !pendingBegin) pendingBegin = true;
            pendingPosition = screenPosition;
            pendingRelease = false;
        }
        internal static void Release() { if (down || pendingBegin) pendingRelease = true; }
        internal static void PressKey(KeyCode key) => pendingKeys.Add(key);

        internal static void BeginFrame()
        {
            lastPosition = position;
            if (pendingBegin) { began = true; down = true; pendingBegin = false; lastPosition = pendingPosition; }
            if (down) position = pendingPosition;
            if (pendingRelease && !began) { ended = true; pendingRelease = false; }
            keysDown.Clear();
            keysDown.UnionWith(pendingKeys);
            pendingKeys.Clear();
        }

        internal static void EndFrame()
        {
            began = false;
            if (ended) { ended = false; down = false; }
        }

        internal static void Reset()
        {
            down = began = ended = pendingBegin = pendingRelease = false;
            position = lastPosition = pendingPosition = Vector2.zero;
            pendingKeys.Clear(); keysDown.Clear();
        }
    }

    public static partial class EngineHost
    {
        /// <summary>Puts a finger on the screen at that point (screen pixels), or moves it there.</summary>
        public static void Touch(float x, float y) => Input.Touch(new Vector2(x, y));
        /// <summary>Lifts the finger.</summary>
        public static void Release() => Input.Release();
        /// <summary>Presses a key for the next frame.</summary>
        public static void PressKey(KeyCode key) => Input.PressKey(key);
    }
}
