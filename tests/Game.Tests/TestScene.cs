using UnityEngine;
using UnityEngine.InputSystem;

namespace Game.Tests
{
    /// <summary>Small scene-building and input steps the tests share.</summary>
    internal static class TestScene
    {
        /// <summary>A new child of parent holding T (a Transform type gives the child's own).</summary>
        public static T Child<T>(GameObject parent, string name = null) where T : Component
        {
            var go = new GameObject(name ?? typeof(T).Name);
            go.transform.SetParent(parent.transform);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        /// <summary>Presses for one frame, lets go, and runs the given frames more.</summary>
        public static void Press(InputAction action, int frames = 0)
        {
            action.Press();
            EngineLoop.Tick();
            action.Release();
            for (var i = 0; i < frames; i++) EngineLoop.Tick();
        }
    }
}
