/*
 * Adds the scene's MenuBackground to the container built by the base scope, so states such as
 * MenuBackgroundSetState can have it injected.
 */
using MornUtil;
using UnityEngine;
using VContainer;

namespace MomottoCrash
{
    public sealed class MenuLifetimeScope : MornLifetimeScope
    {
        [SerializeField] private MenuBackground _menuBackground;

        protected override void Configure(IContainerBuilder builder)
        {
            base.Configure(builder);
            builder.RegisterInstance(_menuBackground);
        }
    }
}
