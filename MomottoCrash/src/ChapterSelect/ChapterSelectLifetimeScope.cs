/*
 * Sets up dependency injection for the chapter select screen by registering the scene's
 * ChapterSelectUI, so ChapterSelectState can receive it through [Inject].
 */
using MornUtil;
using UnityEngine;
using VContainer;

namespace MomottoCrash.ChapterSelect
{
    /// <summary>
    /// チャプター選択LifetimeScope
    /// </summary>
    public sealed class ChapterSelectLifetimeScope : MornLifetimeScope
    {
        [SerializeField]
        private ChapterSelectUI chapterSelectUI;

        protected override void Configure(IContainerBuilder builder)
        {
            // Runs the base registrations before this scope adds its own.
            base.Configure(builder);
            builder.RegisterInstance(chapterSelectUI);
        }
    }
}
