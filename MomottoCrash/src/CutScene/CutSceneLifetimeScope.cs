/*
 * Sets up dependency injection for the cut scene by registering the serialized CutSceneController,
 * so CutScenePlayState can have it injected.
 */
using MornUtil;
using UnityEngine;
using VContainer;

namespace MomottoCrash.CutScene
{
    /// <summary>
    /// カットシーンタイトルLifetimeScope
    /// </summary>
    public sealed class CutSceneLifetimeScope : MornLifetimeScope
    {
        [SerializeField] CutSceneController _Controller;

        protected override void Configure(IContainerBuilder builder)
        {
            base.Configure(builder);
            builder.RegisterInstance(_Controller);
        }
    }
}
