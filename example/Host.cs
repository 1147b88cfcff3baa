using System;
using System.IO;
using System.Reflection;
using Arbor;
using MomottoCrash;
using MornUtil;
using UnityEngine;
using VContainer;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// The host's part: builds what the engine would load from scenes, then lets EngineLoop run it.
    /// </summary>
    public static class Host
    {
        /// <summary>Clears the world and points the save folder at the given one, or a fresh temp folder.</summary>
        public static void NewWorld(string dataPath = null)
        {
            EngineLoop.Reset();
            Application.persistentDataPath = dataPath ??
                Path.Combine(Path.GetTempPath(), "MomottoCrash", Guid.NewGuid().ToString("N"));
        }

        /// <summary>Builds the root scope's objects under DontDestroyOnLoad and boots them.</summary>
        public static RootLifetimeScope BootRoot()
        {
            var go = new GameObject("Root");
            var scope = go.AddComponent<RootLifetimeScope>();
            Object.DontDestroyOnLoad(go);
            SceneBlanks.Fill(go);
            EngineLoop.Tick();
            return scope;
        }

        public static T Resolve<T>(RootLifetimeScope root) => root.Container.Resolve<T>();

        /// <summary>
        /// Builds a scene: its scope (a plain MornLifetimeScope unless one is given) and a state machine
        /// holding the given behaviours, the first one as the start state. Fill runs before the first frame.
        /// </summary>
        public static ArborFSM Scene(out GameObject root, params Type[] states) =>
            Scene<MornLifetimeScope>(out root, states);

        public static ArborFSM Scene<TScope>(out GameObject root, params Type[] states) where TScope : MornLifetimeScope
        {
            root = new GameObject("Scene");
            root.AddComponent<TScope>();
            var fsmObject = new GameObject("FSM");
            fsmObject.transform.SetParent(root.transform);
            var fsm = fsmObject.AddComponent<ArborFSM>();
            foreach (var type in states)
            {
                fsm.AddState(type.Name, (StateBehaviour)fsmObject.AddComponent(type));
            }

            return fsm;
        }

        /// <summary>Connects a behaviour's serialized link (by field name) to a state.</summary>
        public static void Link(object behaviour, string field, State target) =>
            ((StateLink)Field(behaviour, field).GetValue(behaviour) ?? Set(behaviour, field, new StateLink())).Target = target;

        /// <summary>Sets a serialized field, as the scene file would.</summary>
        public static T Set<T>(object target, string field, T value)
        {
            Field(target, field).SetValue(target, value);
            return value;
        }

        public static T Get<T>(object target, string field) => (T)Field(target, field).GetValue(target);

        private static FieldInfo Field(object target, string field)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null) return f;
            }

            throw new MissingFieldException(target.GetType().Name, field);
        }
    }
}
