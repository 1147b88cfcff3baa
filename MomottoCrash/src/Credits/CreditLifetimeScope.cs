/*
 * Sets up dependency injection for the credits screen by registering the scene's CreditUI, so
 * CreditState can have it injected.
 */
using MornUtil;
using UnityEngine;
using VContainer;

namespace MomottoCrash.Credits
{
    /// <summary>
    /// クレジットタイトルLifetimeScope
    /// </summary>
    public sealed class CreditLifetimeScope : MornLifetimeScope
    {
        [SerializeField]
        CreditUI creditUI;

        protected override void Configure(IContainerBuilder builder)
        {
            base.Configure(builder);
            builder.RegisterInstance(creditUI);
        }
    }
}
