/*
 * Builds the story scene's container. After the base setup, it registers the inspector-assigned
 * video player, raw image and text, so every story state receives the same three objects by
 * injection.
 */
using MornUtil;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using VContainer;
using VContainer.Unity;

namespace MomottoCrash.Story
{
    public sealed class StoryLifetimeScope : MornLifetimeScope
    {
        [SerializeField] private VideoPlayer _videoPlayer;
        [SerializeField] private RawImage _videoImage;
        [SerializeField] private TextMeshProUGUI _text;

        protected override void Configure(IContainerBuilder builder)
        {
            base.Configure(builder);

            builder.RegisterComponent(_videoPlayer);
            builder.RegisterComponent(_videoImage);
            builder.RegisterComponent(_text);
        }
    }
}
