// Engine stand-in (plain): the immediate-mode GUI. Drawing does nothing; a button returns true in the
// pass after the host clicks its label, a toggle returns what the host set for its label.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        public static bool enabled { get; set; } = true;
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }

    public static class GUILayout
    {
        private static readonly HashSet<string> _clicks = new();
        private static readonly Dictionary<string, bool> _toggles = new();

        static GUILayout()
        {
            EngineLoop.OnReset += () =>
            {
                _clicks.Clear();
                _toggles.Clear();
            };
        }

        /// <summary>Host API: clicks the button with this label in the next GUI pass.</summary>
        public static void Click(string label) => _clicks.Add(label);

        /// <summary>Host API: sets the toggle with this label in the next GUI pass.</summary>
        public static void SetToggle(string label, bool value) => _toggles[label] = value;

        public static bool Button(string text) => _clicks.Remove(text);

        public static bool Toggle(bool value, string text)
        {
            if (!_toggles.Remove(text, out var set)) return value;
            return set;
        }

        public static void Label(string text)
        {
        }

        public static string TextArea(string text) => text;

        public static void BeginVertical()
        {
        }

        public static void EndVertical()
        {
        }
    }
}
