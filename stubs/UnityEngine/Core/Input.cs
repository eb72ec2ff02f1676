// Stand-in for UnityEngine.Input (engine host and device, not rebuilt): the pointer and keys are fed
// by the host (Stubs.Engine.Touch / PressKey); a press or release is seen during the next frame.
using System.Collections.Generic;
using Stubs;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27, Space = 32 }

    public static class Input
    {
        static bool held, pressed, released;
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        static Input()
        {
            Engine.EndOfFrame += () =>
            {
                pressed = released = false;
                keysDown.Clear();
            };
            Engine.OnReset += () =>
            {
                held = pressed = released = false;
                keysDown.Clear();
                mousePosition = Vector3.zero;
            };
        }

        public static Vector3 mousePosition { get; private set; }

        /// <summary>
        /// The host feeds only one pointer, so buttons other than 0 always read false here, unlike
        /// Unity.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && held; }

        public static bool GetMouseButtonDown(int button) { return button == 0 && pressed; }

        public static bool GetMouseButtonUp(int button) { return button == 0 && released; }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        internal static void Pointer(bool down, Vector2 position)
        {
            mousePosition = position;
            if (down && !held)
                pressed = true;
            if (!down && held)
                released = true;
            held = down;
        }

        internal static void Key(KeyCode key) { keysDown.Add(key); }
    }

    public struct LayerMask
    {
        /// <summary>The project's layer names (Tags and Layers settings); the host adds the game's.</summary>
        internal static readonly string[] names = new string[32];

        static LayerMask()
        {
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
        }

        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }

        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        public static int NameToLayer(string layerName) { return System.Array.IndexOf(names, layerName); }
    }
}
