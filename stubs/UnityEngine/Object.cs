// Engine stand-in (plain): the object model — Object, GameObject, Component, Behaviour, MonoBehaviour,
// ScriptableObject — with active flags, Instantiate as a deep copy of a prefab, and deferred Destroy.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;
        private readonly int _id = Interlocked.Increment(ref _nextId);
        internal bool IsDestroyed;

        public string name { get; set; }
        public int GetInstanceID() => _id;

        public static bool operator ==(Object a, Object b)
        {
            var aNull = a is null || a.IsDestroyed;
            var bNull = b is null || b.IsDestroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object obj) => obj is Object o ? this == o : obj is null && IsDestroyed;
        public override int GetHashCode() => _id;
        public override string ToString() => name ?? GetType().Name;

        /// <summary>
        /// The delay t is ignored and the object is always queued at once. Unity waits t seconds
        /// before it destroys the object.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f) => EngineLoop.QueueDestroy(obj);
        public static void DestroyImmediate(Object obj) => EngineLoop.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            go.transform.root.gameObject.SetSceneRecursive(Scene.DontDestroyOnLoadScene);
        }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        /// <summary>
        /// Unlike Unity, the copy keeps the original's name. Unity appends "(Clone)" to the name of
        /// each instantiated object.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original is GameObject go) return (T)(Object)go.Clone(parent);
            if (original is Component c)
            {
                var copy = c.gameObject.Clone(parent);
                var index = Array.IndexOf(c.gameObject.Components.ToArray(), c);
                return (T)(Object)copy.Components[index];
            }

            // For anything that is not a GameObject or Component, such as a ScriptableObject, this
            // is a memberwise copy, so its arrays, lists and other reference fields are shared
            // with the original. Unity copies the serialized data, so the copy gets its own
            // collections.
            return (T)original.ShallowCopy();
        }

        internal Object ShallowCopy()
        {
            var copy = (Object)MemberwiseClone();
            typeof(Object).GetField(nameof(_id), BindingFlags.Instance | BindingFlags.NonPublic)!
                .SetValue(copy, Interlocked.Increment(ref _nextId));
            return copy;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            // The instance is named after its type, whereas Unity leaves a new instance's name
            // empty. Only "OnEnable" is sent here, and no Awake message is sent.
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = type.Name;
            EngineLoop.Send(so, "OnEnable");
            return so;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> Components = new();
        private bool _activeSelf = true;
        internal Scene OwnScene;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            OwnScene = SceneManager.GetActiveScene();
            // Every GameObject here gets a RectTransform as its first component. Unity gives an
            // ordinary GameObject a plain Transform.
            Attach(new RectTransform());
            EngineLoop.Register(this);
            foreach (var c in components.Where(c => !typeof(Transform).IsAssignableFrom(c))) AddComponent(c);
        }

        public Transform transform => (Transform)Components[0];
        public GameObject gameObject => this;
        public Scene scene => OwnScene;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            var before = CollectHierarchy().Where(g => g.activeInHierarchy).ToHashSet();
            _activeSelf = value;
            foreach (var g in CollectHierarchy())
            {
                var now = g.activeInHierarchy;
                if (now == before.Contains(g)) continue;
                foreach (var c in g.Components.ToArray())
                {
                    if (c is Behaviour b) EngineLoop.ActiveChanged(b, now);
                }
            }
        }

        internal IEnumerable<GameObject> CollectHierarchy()
        {
            yield return this;
            foreach (var child in transform.Children.ToArray())
            foreach (var g in child.gameObject.CollectHierarchy())
                yield return g;
        }

        internal void SetSceneRecursive(Scene s)
        {
            foreach (var g in CollectHierarchy()) g.OwnScene = s;
        }

        internal void Attach(Component c)
        {
            c.GameObjectRef = this;
            c.name = name;
            Components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (var req in type.GetCustomAttributes<RequireComponent>(true))
            {
                // Only the attribute's first type is added. Unity's RequireComponent can name up
                // to three types and adds each missing one.
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            }

            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            EngineLoop.ComponentAdded(c);
            return c;
        }

        public Component GetComponent(Type type) => Components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.IsDestroyed);
        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault(c => !((Object)(object)c).IsDestroyed);
        public T[] GetComponents<T>() => Components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) =>
            GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            CollectHierarchy().Where(g => includeInactive || g.activeInHierarchy)
                .SelectMany(g => g.Components.OfType<T>()).ToArray();

        internal GameObject Clone(Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(map);
            foreach (var (_, obj) in map.ToArray()) RemapFields(obj, map);
            copy.transform.SetParent(parent, false);
            foreach (var g in copy.CollectHierarchy())
            {
                EngineLoop.Register(g);
                foreach (var c in g.Components) EngineLoop.ComponentAdded(c);
            }

            return copy;
        }

        private GameObject CloneTree(Dictionary<Object, Object> map)
        {
            var copy = (GameObject)ShallowCopy();
            typeof(GameObject).GetField(nameof(Components), BindingFlags.Instance | BindingFlags.NonPublic)!
                .SetValue(copy, new List<Component>());
            copy.OwnScene = SceneManager.GetActiveScene();
            map[this] = copy;
            foreach (var c in Components)
            {
                var cc = (Component)c.ShallowCopy();
                cc.ResetRuntimeState();
                map[c] = cc;
                copy.Components.Add(cc);
                cc.GameObjectRef = copy;
            }

            copy.transform.ResetChildren();
            foreach (var child in transform.Children)
            {
                var childCopy = child.gameObject.CloneTree(map);
                childCopy.transform.SetParent(copy.transform, false);
            }

            return copy;
        }

        private static void RemapFields(Object obj, Dictionary<Object, Object> map)
        {
            for (var t = obj.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.Name == "GameObjectRef" || f.Name == "ParentRef" || f.Name == "ChildList") continue;
                    if (f.GetValue(obj) is Object target && map.TryGetValue(target, out var mapped)) f.SetValue(obj, mapped);
                }
            }
        }
    }

    public class Component : Object
    {
        internal GameObject GameObjectRef;
        public GameObject gameObject => GameObjectRef;
        public Transform transform => GameObjectRef.transform;
        public string tag => gameObject.tag;
        public bool CompareTag(string t) => gameObject.CompareTag(t);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        internal virtual void ResetRuntimeState() { }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        internal bool Awoken;
        internal bool Started;
        internal bool EnabledCalled;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (gameObject.activeInHierarchy) EngineLoop.EnabledChanged(this, value);
            }
        }

        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy && !IsDestroyed;

        internal override void ResetRuntimeState()
        {
            Awoken = Started = EnabledCalled = false;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        private CancellationTokenSource _destroyCts = new();
        public CancellationToken destroyCancellationToken => _destroyCts.Token;
        internal void CancelDestroyToken() => _destroyCts.Cancel();

        internal override void ResetRuntimeState()
        {
            base.ResetRuntimeState();
            _destroyCts = new CancellationTokenSource();
        }
    }
}
