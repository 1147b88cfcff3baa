// Library replacement (working): global settings assets reached through a static I.
using UnityEngine;

namespace MornGlobal
{
    public abstract class MornGlobalBase<T> : ScriptableObject where T : MornGlobalBase<T>
    {
        private static T _instance;

        static MornGlobalBase()
        {
            EngineLoop.OnReset += () => _instance = null;
        }

        /// <summary>The loaded instance (set by the host), else a new one made on first read.</summary>
        public static T I
        {
            get => _instance != null ? _instance : _instance = CreateInstance<T>();
            set => _instance = value;
        }

        protected abstract string ModuleName { get; }

        protected void LogInternal(string message) => Debug.Log($"[{ModuleName}] {message}");
        protected void LogWarningInternal(string message) => Debug.LogWarning($"[{ModuleName}] {message}");
        protected void LogErrorInternal(string message) => Debug.LogError($"[{ModuleName}] {message}");

        protected void SetDirtyInternal(Object target)
        {
        }
    }
}
