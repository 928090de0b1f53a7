// Stand-in of the engine's immediate-mode GUI events, written for this project from the callers in
// src/Zalrarix (the text input managers): OnGUI gets a KeyDown event for each key pressed and each
// character typed as the frame's input is read (before Update, as the engine sends its queued
// events), and a Repaint event after LateUpdate.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum EventType { KeyDown = 4, Repaint = 7 }

    public partial class Event
    {
        public static Event current { get; private set; }
        public EventType type { get; private set; }
        public KeyCode keyCode { get; private set; }
        public bool shift { get; private set; }

        internal static void SendKeys(IEnumerable<KeyCode> keys, string characters)
        {
            bool shiftHeld = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
            foreach (KeyCode key in keys.ToArray()) Send(new Event { type = EventType.KeyDown, keyCode = key, shift = shiftHeld });
            foreach (char c in characters) Send(new Event { type = EventType.KeyDown, keyCode = KeyCode.None, shift = shiftHeld });
        }
        internal static void SendRepaint() { Send(new Event { type = EventType.Repaint }); }

        static void Send(Event e)
        {
            current = e;
            foreach (MonoBehaviour b in Engine.SceneObjects().SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => b.isActiveAndEnabled).ToArray())
            {
                MethodInfo m = Engine.FindMethod(b.GetType(), "OnGUI", 0);
                if (m != null && !b.destroyed) Engine.Call(() => m.Invoke(b, null));
            }
            current = null;
        }
    }
}
