// Stand-in for Unity's Input: mouse button 0 and keys, pressed by the host; Down/Up states last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static bool mouseHeld, mouseDown;
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static void PressMouse()
        {
            if (!mouseHeld) mouseDown = true;
            mouseHeld = true;
        }

        public static void ReleaseMouse()
        {
            mouseHeld = false;
        }

        public static void PressKey(KeyCode key) { keysDown.Add(key); }

        /// <summary>
        /// Only button 0 can be down here; Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        internal static void EndFrame()
        {
            mouseDown = false;
            keysDown.Clear();
        }

        internal static void Clear()
        {
            EndFrame();
            mouseHeld = false;
        }
    }

    public enum KeyCode { None, Escape }
}
