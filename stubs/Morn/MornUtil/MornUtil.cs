// Library replacement (working): MornLifetimeScope (injects its scene), MornApp, MornTask and the
// random helpers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using VContainer;
using VContainer.Unity;

namespace MornUtil
{
    public class MornLifetimeScope : LifetimeScope
    {
        /// <summary>Injects every component of this scope's scene, inactive ones and the scope itself included.</summary>
        protected override void Configure(IContainerBuilder builder)
        {
            builder.RegisterBuildCallback(resolver =>
            {
                foreach (var root in gameObject.scene.GetRootGameObjects())
                foreach (var c in root.GetComponentsInChildren<MonoBehaviour>(true))
                {
                    resolver.Inject(c);
                }
            });
        }
    }

    public static class MornApp
    {
        private static CancellationTokenSource _quitCts = new();

        static MornApp()
        {
            EngineLoop.OnReset += () => _quitCts = new CancellationTokenSource();
        }

        public static CancellationToken QuitToken => _quitCts.Token;

        /// <summary>Ends the play loop: the application quits and the quit token is cancelled.</summary>
        public static void Quit()
        {
            Application.Quit();
            _quitCts.Cancel();
        }
    }

    public static class MornTask
    {
        /// <summary>Calls onUpdate with 0..1 each frame over the duration, ending with 1.</summary>
        public static async UniTask TransitionAsync(TimeSpan duration, Action<float> onUpdate,
            CancellationToken cancellationToken = default)
        {
            var seconds = (float)duration.TotalSeconds;
            var start = Time.time;
            while (Time.time - start < seconds)
            {
                onUpdate(seconds > 0 ? (Time.time - start) / seconds : 1f);
                await UniTask.Yield(cancellationToken);
            }

            onUpdate(1f);
        }
    }

    public static class MornRandomExtensions
    {
        /// <summary>A random element; default for a null or empty list.</summary>
        public static T RandomValue<T>(this IList<T> list)
        {
            if (list == null || list.Count == 0) return default;
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        public static float GetRandomValue(this Vector2 range) => UnityEngine.Random.Range(range.x, range.y);
    }
}
