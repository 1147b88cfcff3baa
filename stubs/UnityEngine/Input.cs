// Engine stand-in: input as a device the host presses. WasPressedThisFrame/WasPerformedThisFrame are
// true in the one frame after the press, IsPressed while held.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        private static readonly List<InputAction> _all = new();
        private bool _held;
        private bool _pressPending;
        private bool _pressedThisFrame;

        static InputAction()
        {
            EngineLoop.InputStep += () =>
            {
                foreach (var a in _all.ToArray()) a.Step();
            };
        }

        public InputAction(string name = null)
        {
            this.name = name;
            lock (_all) _all.Add(this);
        }

        public string name { get; }
        public bool enabled { get; private set; }
        public void Enable() => enabled = true;

        public bool WasPressedThisFrame() => enabled && _pressedThisFrame;
        public bool WasPerformedThisFrame() => enabled && _pressedThisFrame;
        public bool IsPressed() => enabled && _held;

        /// <summary>Host API: pushes the control down; seen from the next frame.</summary>
        public void Press()
        {
            _held = true;
            _pressPending = true;
        }

        /// <summary>Host API: lets the control go.</summary>
        public void Release() => _held = false;

        private void Step()
        {
            _pressedThisFrame = _pressPending;
            _pressPending = false;
        }
    }

    /// <summary>A serialized reference to an action; a blank one gets its own enabled action.</summary>
    public class InputActionReference : ScriptableObject
    {
        private InputAction _action;

        public InputAction action
        {
            get
            {
                if (_action != null) return _action;
                _action = new InputAction(name);
                _action.Enable();
                return _action;
            }
            set => _action = value;
        }
    }

    public enum Key
    {
        None,
        Space,
        Enter,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    }

    public class KeyControl
    {
        internal readonly InputAction Action = new();

        public KeyControl()
        {
            Action.Enable();
        }

        public bool wasPressedThisFrame => Action.WasPressedThisFrame();
    }

    public class AnyKeyControl
    {
        private readonly Keyboard _keyboard;

        internal AnyKeyControl(Keyboard keyboard)
        {
            _keyboard = keyboard;
        }

        public bool wasPressedThisFrame => _keyboard.Keys.Values.Any(k => k.wasPressedThisFrame);
    }

    public class Keyboard
    {
        internal readonly Dictionary<Key, KeyControl> Keys = Enum.GetValues<Key>().ToDictionary(k => k, _ => new KeyControl());

        public Keyboard()
        {
            anyKey = new AnyKeyControl(this);
        }

        public static Keyboard current { get; } = new();
        public AnyKeyControl anyKey { get; }
        public KeyControl this[Key key] => Keys[key];

        /// <summary>Host API: presses a key; seen from the next frame.</summary>
        public void Press(Key key) => Keys[key].Action.Press();
        public void Release(Key key) => Keys[key].Action.Release();
    }
}

namespace UnityEngine
{
    public enum KeyCode
    {
        None,
        Space,
    }

    /// <summary>The legacy input class, read from the same keyboard device.</summary>
    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) =>
            key == KeyCode.Space && InputSystem.Keyboard.current[InputSystem.Key.Space].wasPressedThisFrame;
    }
}
