/*
 * Puts the assigned clip on the injected video player and starts it when the state begins. Without
 * a player, it logs an error and does nothing else.
 */
using Arbor;
using UnityEngine;
using UnityEngine.Video;
using VContainer;

namespace MomottoCrash.Story
{
    public class StoryPlayVideoState : StateBehaviour
    {
        [Inject] private VideoPlayer _videoPlayer;
        [SerializeField] private VideoClip _videoClip;

        public override void OnStateBegin()
        {
            if (_videoPlayer == null)
            {
                Debug.LogError("VideoPlayer is not assigned.");
                return;
            }

            _videoPlayer.clip = _videoClip;
            _videoPlayer.Play();
        }
    }
}
