// Library replacement (working): named input actions (Up, Down, Left, Right, Change, Submit, Option,
// Pause, Press, Kick) read through IMornInput; the host presses them through GetAction.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;

namespace MornInput
{
    public interface IMornInput
    {
        string CurrentScheme { get; }
        bool IsPressedAny(string actionName);
        bool IsPressingAny(string actionName);
    }

    public class MornInputSolver : MonoBehaviour, IMornInput
    {
        private static readonly string[] _names =
            { "Up", "Down", "Left", "Right", "Change", "Submit", "Option", "Pause", "Press", "Kick" };

        private readonly List<InputAction> _actions = _names.Select(n =>
        {
            var a = new InputAction(n);
            a.Enable();
            return a;
        }).ToList();

        /// <summary>"Gamepad" when a gamepad was used last, else the keyboard scheme; settable by the host.</summary>
        public string CurrentScheme { get; set; } = "Keyboard&Mouse";

        /// <summary>Host API: the action of that name, to press and release.</summary>
        public InputAction GetAction(string actionName) => _actions.First(a => a.name == actionName);

        public bool IsPressedAny(string actionName) =>
            _actions.Any(a => a.name == actionName && a.WasPressedThisFrame());

        public bool IsPressingAny(string actionName) =>
            _actions.Any(a => a.name == actionName && a.IsPressed());
    }
}
