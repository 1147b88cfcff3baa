/*
 * Arbor state that loads a video and picks the next state. In free play or story mode it goes
 * straight to music select. Otherwise it starts the video once it is prepared, if _autoPlay is
 * set, and moves to the title state as soon as the player reports frames.
 */
using Arbor;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using VContainer;

namespace MomottoCrash
{
    public class LoadVideoAndLatestSceneState : StateBehaviour
    {
        [Inject] private readonly OnePlaySaveHolder _saveHolder;
        [SerializeField] private bool _autoPlay = true;
        [SerializeField] private RawImage _rawImage;
        [SerializeField] private VideoPlayer _videoPlayer;
        [SerializeField] private VideoClip _videoClip;
        [SerializeField] private StateLink _onStartTitle;
        [SerializeField] private StateLink _onStartMusicSelect;
        public override void OnStateBegin()
        {
            _videoPlayer.clip = _videoClip;
            _videoPlayer.Prepare();
            // Prepare runs asynchronously, so the handler is attached right after the call and
            // removed in OnStateEnd.
            _videoPlayer.prepareCompleted += OnVideoPrepared;
            // With no injected holder, the state goes on to the video and title path.
            if (_saveHolder != null)
            {
                if (_saveHolder.IsFreePlayMode || _saveHolder.IsStoryMode)
                {
                    Transition(_onStartMusicSelect);
                }
            }
        }
        private void OnVideoPrepared(VideoPlayer source)
        {
            if (_autoPlay)
            {
                source.Play();
            }
        }

        public override void OnStateUpdate()
        {
            // frameCount stays 0 until the clip's frame info is available, so this waits for
            // preparation rather than for playback to finish.
            if (_videoPlayer.frameCount > 0)
            {
                Transition(_onStartTitle);
            }
        }

        public override void OnStateEnd()
        {
            _videoPlayer.prepareCompleted -= OnVideoPrepared;
        }
    }
}
