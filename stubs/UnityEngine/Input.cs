// Stand-in for Unity's UnityEngine.Input: the mouse, touches and keys come from the host, which
// sets them between frames; a button or key set down (or up) counts as pressed (or released)
// during the next frame only.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly Dictionary<int, int> s_Down = new Dictionary<int, int>();
        static readonly Dictionary<int, int> s_Up = new Dictionary<int, int>();
        static readonly HashSet<int> s_Held = new HashSet<int>();
        static Touch[] s_Touches = new Touch[0];

        static Input()
        {
            EngineLoop.Resetting += () =>
            {
                s_Down.Clear();
                s_Up.Clear();
                s_Held.Clear();
                s_Touches = new Touch[0];
                mousePosition = Vector3.zero;
                multiTouchEnabled = true;
            };
        }

        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }

        public static bool GetMouseButtonDown(int button) { return Pressed(s_Down, 1000 + button); }
        public static bool GetMouseButtonUp(int button) { return Pressed(s_Up, 1000 + button); }
        public static bool GetKeyDown(KeyCode key) { return Pressed(s_Down, (int)key); }

        /// <summary>The host presses or releases a mouse button (0 left, 1 right, 2 middle).</summary>
        public static void SetMouseButton(int button, bool down) { Set(1000 + button, down); }

        /// <summary>The host presses or releases a key.</summary>
        public static void SetKey(KeyCode key, bool down) { Set((int)key, down); }

        /// <summary>The host sets the touches of the coming frames.</summary>
        public static void SetTouches(params Touch[] touches) { s_Touches = touches ?? new Touch[0]; }

        static bool Pressed(Dictionary<int, int> frames, int code)
        {
            return frames.TryGetValue(code, out int frame) && frame == Time.frameCount;
        }

        static void Set(int code, bool down)
        {
            if (down == s_Held.Contains(code)) return;
            if (down) s_Held.Add(code);
            else s_Held.Remove(code);
            (down ? s_Down : s_Up)[code] = Time.frameCount + 1;
        }
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase
    {
        Began = 0,
        Ended = 3
    }

    public enum KeyCode
    {
        A = 97,
        D = 100,
        F = 102,
        R = 114,
        W = 119,
        RightArrow = 275,
        LeftArrow = 276
    }
}
