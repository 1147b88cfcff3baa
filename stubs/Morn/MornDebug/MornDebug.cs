// Library replacement (working): MornDebug; IMGUI entries registered by path for their token's lifetime, drawn by MornDebugUI while shown.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace MornDebug
{
    public static class MornDebugCore
    {
        private static readonly List<Entry> _entries = new();

        static MornDebugCore()
        {
            EngineLoop.OnReset += () =>
            {
                foreach (var entry in _entries) entry.Registration.Dispose();
                _entries.Clear();
            };
        }

        /// <summary>The paths of the live entries, in registration order.</summary>
        public static IReadOnlyList<string> Entries => _entries.Select(e => e.Path).ToList();

        /// <summary>Adds an IMGUI entry at "Category/Item" until the token is cancelled.</summary>
        public static void RegisterGUI(string path, Action onGUI, CancellationToken lifetime)
        {
            if (lifetime.IsCancellationRequested) return;
            var entry = new Entry(path, onGUI);
            _entries.Add(entry);
            entry.Registration = lifetime.Register(() => _entries.Remove(entry));
        }

        /// <summary>Calls every live entry's onGUI (a snapshot, so an entry may unregister while drawn).</summary>
        internal static void DrawAll()
        {
            foreach (var entry in _entries.ToArray())
            {
                GUILayout.Label(entry.Path);
                entry.OnGUI();
            }
        }

        private sealed class Entry
        {
            public Entry(string path, Action onGUI)
            {
                Path = path;
                OnGUI = onGUI;
            }

            public string Path { get; }
            public Action OnGUI { get; }
            public CancellationTokenRegistration Registration { get; set; }
        }
    }

    /// <summary>The debug window: while shown, OnGUI draws every registered entry, then the menus' items.</summary>
    public class MornDebugUI : MonoBehaviour
    {
        [SerializeField] private List<MornDebugMenuBase> _menus = new();

        public bool IsShown { get; private set; }

        public void Show() => IsShown = true;

        private void OnGUI()
        {
            if (!IsShown) return;
            MornDebugCore.DrawAll();
            foreach (var menu in _menus)
            {
                if (menu == null) continue;
                foreach (var (label, onClick) in menu.GetMenuItems())
                {
                    GUILayout.Label(label);
                    onClick?.Invoke();
                }
            }
        }
    }

    /// <summary>A menu asset whose items the debug window draws (onClick is an IMGUI draw callback).</summary>
    public abstract class MornDebugMenuBase : ScriptableObject
    {
        public abstract IEnumerable<(string label, Action onClick)> GetMenuItems();
    }
}
