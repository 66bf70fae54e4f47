// Stand-in for the ControlFreak2 touch-input plug-in: CF2Input reads buttons, axes and keys that
// the host sets (SetButton, SetAxis, PressKey); TouchButton carries its disabling conditions.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ControlFreak2
{
    public static class CF2Input
    {
        private static readonly HashSet<string> held = new HashSet<string>();
        private static readonly HashSet<string> pressed = new HashSet<string>();
        private static readonly HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        static CF2Input()
        {
            // A press counts as "down" until the end of the frame that follows it.
            EngineHost.EndOfFrame += () =>
            {
                pressed.Clear();
                keysPressed.Clear();
            };
        }

        public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }
        public static bool GetButton(string name) { return held.Contains(name); }
        public static bool GetButtonDown(string name) { return pressed.Contains(name); }
        public static bool GetKeyDown(KeyCode key) { return keysPressed.Contains(key); }

        /// <summary>Host hook: holds (true) or releases (false) a button.</summary>
        public static void SetButton(string name, bool down)
        {
            if (down && held.Add(name))
                pressed.Add(name);
            else if (!down)
                held.Remove(name);
        }

        /// <summary>Host hook: sets an axis, -1..1.</summary>
        public static void SetAxis(string name, float value) { axes[name] = value; }

        /// <summary>Host hook: a key press, seen by GetKeyDown during the next frame only.</summary>
        public static void PressKey(KeyCode key) { keysPressed.Add(key); }
    }

    [Serializable]
    public class DisablingConditionSet
    {
        public bool disableWhenTouchScreenInactive = true;
    }

    public class TouchButton : MonoBehaviour
    {
        public DisablingConditionSet disablingConditions = new DisablingConditionSet();
    }
}
