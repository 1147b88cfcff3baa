/*
 * Builds the settings scene's dependency container. It runs the base setup, then registers the
 * inspector-assigned SettingUI so states such as SettingState can receive it by injection.
 */
using MornUtil;
using UnityEngine;
using VContainer;
using VContainer.Unity;

namespace MomottoCrash.Settings
{
    public sealed class SettingLifetimeScope : MornLifetimeScope
    {
        [SerializeField] private SettingUI settingUI;

        protected override void Configure(IContainerBuilder builder)
        {
            base.Configure(builder);

            builder.RegisterInstance(settingUI);
        }
    }
}
