// Stand-in for Unity's Input: mouse button 0 and keys, pressed by the host; Down/Up states last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static bool mouseHeld, mouseDown, mouseUp;
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }

        public static void PressMouse()
        {
            if (!mouseHeld) mouseDown = true;
            mouseHeld = true;
        }

        public static void ReleaseMouse()
        {
            if (mouseHeld) mouseUp = true;
            mouseHeld = false;
        }

        public static void PressKey(KeyCode key) { keysDown.Add(key); }

        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        internal static void EndFrame()
        {
            mouseDown = mouseUp = false;
            keysDown.Clear();
        }

        internal static void Clear()
        {
            EndFrame();
            mouseHeld = false;
            mousePosition = Vector3.zero;
        }
    }

    public enum KeyCode { None, Escape }
}
