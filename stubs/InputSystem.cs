// Stand-in for Unity's Input System package (UnityEngine.InputSystem): a keyboard and a mouse that
// the host presses, releases and moves between frames; each frame reads what changed since the last.
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// The values here start with Space at zero. Unity's Key enum puts None at zero and numbers its
    /// keys differently, so converting between ints and keys gives other results than in Unity.
    /// </summary>
    public enum Key
    {
        Space,
        A,
        D,
        E,
        S,
        W,
        Escape
    }

    public class ButtonControl
    {
        private bool pressedSinceFrame;

        public bool isPressed { get; private set; }
        public bool wasPressedThisFrame { get; private set; }

        public void Press()
        {
            isPressed = true;
            pressedSinceFrame = true;
        }

        public void Release() => isPressed = false;

        internal void Advance()
        {
            wasPressedThisFrame = pressedSinceFrame;
            pressedSinceFrame = false;
        }
    }

    public class KeyControl : ButtonControl
    {
    }

    public class Vector2Control
    {
        internal Vector2 value;

        public Vector2 ReadValue() => value;
    }

    public class Keyboard
    {
        private readonly Dictionary<Key, KeyControl> keys = new Dictionary<Key, KeyControl>();

        public static Keyboard current { get; private set; } = new Keyboard();

        public KeyControl this[Key key] => keys.TryGetValue(key, out KeyControl control) ? control : keys[key] = new KeyControl();

        public KeyControl eKey => this[Key.E];
        public KeyControl escapeKey => this[Key.Escape];
        public KeyControl wKey => this[Key.W];
        public KeyControl aKey => this[Key.A];
        public KeyControl sKey => this[Key.S];
        public KeyControl dKey => this[Key.D];
        public KeyControl spaceKey => this[Key.Space];

        internal void Advance()
        {
            foreach (KeyControl key in keys.Values)
            {
                key.Advance();
            }
        }

        internal static void Reset() => current = new Keyboard();
    }

    public class Mouse
    {
        private Vector2 pendingDelta;

        public static Mouse current { get; private set; } = new Mouse();

        public Vector2Control delta { get; } = new Vector2Control();
        public Vector2Control position { get; } = new Vector2Control();
        public ButtonControl leftButton { get; } = new ButtonControl();

        /// <summary>Moves the mouse; the next frame reads it as its delta.</summary>
        public void Move(Vector2 by) => pendingDelta = new Vector2(pendingDelta.x + by.x, pendingDelta.y + by.y);

        public void WarpCursorPosition(Vector2 to) => position.value = to;

        internal void Advance()
        {
            leftButton.Advance();
            delta.value = pendingDelta;
            pendingDelta = Vector2.zero;
        }

        internal static void Reset() => current = new Mouse();
    }
}
