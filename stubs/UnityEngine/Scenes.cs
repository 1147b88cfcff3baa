// Engine stand-in (stand-in only in part): scenes. LoadScene unloads the current scene's objects at the
// end of the frame (DontDestroyOnLoad objects stay) and makes the named scene active; the host then
// builds that scene's content. SceneBlanks.Fill does what deserialising a scene would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static Scene _active = new("Main");
        private static string _pending;

        /// <summary>Names of the scenes loaded so far, in order (stand-in only).</summary>
        public static readonly List<string> LoadedScenes = new();

        public static Scene GetActiveScene() => _active;

        public static void LoadScene(string sceneName)
        {
            _pending = sceneName;
            // Outside a frame the unload and switch happen before LoadScene returns. Unity always
            // completes LoadScene in a later frame, so code that reads the active scene right
            // after the call sees different results here.
            if (!EngineLoop.InFrame) FinishLoad();
        }

        internal static void FinishLoad()
        {
            if (_pending == null) return;
            var name = _pending;
            _pending = null;
            foreach (var go in EngineLoop.Objects.Where(g => g.scene == _active && g.transform.parent == null).ToArray())
            {
                EngineLoop.DestroyNow(go);
            }

            _active = new Scene(name);
            LoadedScenes.Add(name);
        }

        internal static void ResetScenes()
        {
            _active = new Scene("Main");
            _pending = null;
            LoadedScenes.Clear();
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.SceneManagement;

    public readonly struct Scene : IEquatable<Scene>
    {
        private static int _nextHandle;
        private readonly int _handle;
        internal static readonly Scene DontDestroyOnLoadScene = new("DontDestroyOnLoad");

        internal Scene(string name)
        {
            this.name = name;
            _handle = ++_nextHandle;
        }

        public string name { get; }

        public GameObject[] GetRootGameObjects()
        {
            var self = this;
            return EngineLoop.Objects.Where(g => g.scene == self && g.transform.parent == null).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a._handle == b._handle;
        public static bool operator !=(Scene a, Scene b) => !(a == b);
        public bool Equals(Scene other) => this == other;
        public override bool Equals(object obj) => obj is Scene s && this == s;
        public override int GetHashCode() => _handle;
    }

    /// <summary>
    /// Stand-in only: fills what deserialising a scene would. Every serialized field still null gets the
    /// scene's existing component of that type, else a new child with it; ScriptableObjects and
    /// [Serializable] classes get new instances (filled the same way); assets get blank placeholders;
    /// arrays and lists are empty.
    /// </summary>
    public static class SceneBlanks
    {
        public static void Fill(GameObject root)
        {
            var visited = new HashSet<object>(ReferenceEqualityComparer.Instance);
            foreach (var c in root.GetComponentsInChildren<Component>(true)) FillObject(c, root, visited);
        }

        public static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || f.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute))) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField))) yield return f;
                }
            }
        }

        private static void FillObject(object obj, GameObject root, HashSet<object> visited)
        {
            if (!visited.Add(obj)) return;
            foreach (var f in SerializedFields(obj.GetType()))
            {
                var value = f.GetValue(obj);
                if (value is Object o && o != null || value != null && value is not Object)
                {
                    if (value is not Object && !value.GetType().IsValueType && value is not string && value is not IEnumerable)
                        FillObject(value, root, visited);
                    continue;
                }

                var made = Make(f.FieldType, f.Name, root, visited);
                if (made != null) f.SetValue(obj, made);
            }
        }

        private static object Make(Type type, string fieldName, GameObject root, HashSet<object> visited)
        {
            if (type.IsArray) return Array.CreateInstance(type.GetElementType()!, 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (type == typeof(string) || type.IsValueType || type.IsAbstract || type.IsInterface) return null;
            if (type == typeof(GameObject)) return new GameObject(fieldName) { transform = { parent = root.transform } };
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return new GameObject(fieldName) { transform = { parent = root.transform } }.transform;
            }

            if (typeof(Component).IsAssignableFrom(type))
            {
                var existing = root.scene.GetRootGameObjects().SelectMany(g => g.GetComponentsInChildren<Component>(true))
                    .FirstOrDefault(type.IsInstanceOfType);
                if (existing != null) return existing;
                var go = new GameObject(fieldName);
                go.transform.SetParent(root.transform, false);
                var c = go.AddComponent(type);
                FillObject(c, root, visited);
                return c;
            }

            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var so = ScriptableObject.CreateInstance(type);
                FillObject(so, root, visited);
                return so;
            }

            if (typeof(Object).IsAssignableFrom(type))
            {
                var asset = (Object)Activator.CreateInstance(type, true);
                asset.name = fieldName;
                return asset;
            }

            if (!type.IsSerializable || type.GetConstructor(Type.EmptyTypes) == null) return null;
            var instance = Activator.CreateInstance(type);
            FillObject(instance, root, visited);
            return instance;
        }
    }
}
