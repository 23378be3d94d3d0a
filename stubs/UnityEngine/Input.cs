// Stand-in for UnityEngine.Input, Touch and KeyCode: fed by the host or a test. Touches stay until the
// host sets others (SetTouches() with none lifts them); a key set with SetKeyDown is "down" only during
// the frame that runs next, as Time.frameCount tells. Written from the game's calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27 }

    public struct Touch
    {
        public Vector2 position;

        public Touch(Vector2 position) { this.position = position; }
    }

    public static class Input
    {
        static Touch[] touches = new Touch[0];
        static readonly Dictionary<KeyCode, int> keysDown = new Dictionary<KeyCode, int>();

        public static bool multiTouchEnabled { get; set; } = true;
        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }

        public static bool GetKeyDown(KeyCode key)
        {
            int frame;
            return keysDown.TryGetValue(key, out frame) && frame == Time.frameCount;
        }

        // ---- for the host and the tests

        public static void SetTouches(params Touch[] current) { touches = current ?? new Touch[0]; }

        public static void SetKeyDown(KeyCode key) { keysDown[key] = Time.frameCount; }

        /// <summary>No touch and no key: Engine.Reset rewinds the frame count, so keys set before must not come back.</summary>
        internal static void Reset() { touches = new Touch[0]; keysDown.Clear(); }
    }
}
