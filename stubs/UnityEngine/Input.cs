// Stand-in for UnityEngine.Input: the keys and the one pointer (mouse and touch) that EngineLoop's commands set.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        Space = 32,
        A = 97,
        D = 100,
        S = 115,
        W = 119,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
    }

    /// <summary>
    /// A key press or pointer change made at frame N (the player's commands come between frames) is seen
    /// through frame N + 1, that is by the next frame's scripts.
    /// </summary>
    public static class Input
    {
        private static readonly Dictionary<KeyCode, int> s_KeyFrames = new Dictionary<KeyCode, int>();
        private static bool s_Held;
        private static int s_DownFrame = int.MinValue;
        private static int s_UpFrame = int.MinValue;
        private static Vector2 s_Position;

        public static bool touchSupported { get { return true; } }
        public static Vector3 mousePosition { get { return s_Position; } }
        public static int touchCount { get { return s_Held || Fresh(s_UpFrame) ? 1 : 0; } }

        public static Touch[] touches
        {
            get { return touchCount == 0 ? new Touch[0] : new[] { GetTouch(0) }; }
        }

        public static Touch GetTouch(int index) { return new Touch { fingerId = 0, position = s_Position }; }

        public static bool GetMouseButton(int button) { return button == 0 && (s_Held || Fresh(s_DownFrame)); }
        public static bool GetMouseButtonDown(int button) { return button == 0 && Fresh(s_DownFrame); }
        public static bool GetMouseButtonUp(int button) { return button == 0 && Fresh(s_UpFrame); }

        /// <summary>A pressed key (EngineLoop.PressKey presses and releases it) is down, held and up for one frame.</summary>
        public static bool GetKey(KeyCode key) { return s_KeyFrames.TryGetValue(key, out int frame) && Fresh(frame); }
        public static bool GetKeyDown(KeyCode key) { return GetKey(key); }
        public static bool GetKeyUp(KeyCode key) { return GetKey(key); }

        /// <summary>"Horizontal" from the left/right arrows or A/D, "Vertical" from the up/down arrows or W/S.</summary>
        public static float GetAxis(string axisName)
        {
            bool horizontal = axisName == "Horizontal";
            bool plus = horizontal ? GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) : GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W);
            bool minus = horizontal ? GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) : GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S);
            return (plus ? 1f : 0f) - (minus ? 1f : 0f);
        }

        private static bool Fresh(int frame) { return frame != int.MinValue && Time.frameCount <= frame + 1; }

        internal static void PressKey(KeyCode key) { s_KeyFrames[key] = Time.frameCount; }

        /// <summary>The pointer goes down or up at a screen position.</summary>
        internal static void SetPointer(Vector2 position, bool held)
        {
            s_Position = position;
            s_Held = held;
            if (held)
            {
                s_DownFrame = Time.frameCount;
            }
            else
            {
                s_UpFrame = Time.frameCount;
            }
        }

        internal static void MovePointer(Vector2 position) { s_Position = position; }

        internal static void Reset()
        {
            s_KeyFrames.Clear();
            s_Held = false;
            s_DownFrame = s_UpFrame = int.MinValue;
            s_Position = Vector2.zero;
        }
    }
}
