/*
 * Starts one story cut. When the state begins, it plays whichever of the BGM, sound effect and
 * voice clips are set, shows the video or a black screen, and writes the cut's message. It then
 * waits a number of 24 fps frames before taking the next link.
 */
using Arbor;
using MornLocalize;
using MornSound;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.Video;
using VContainer;

namespace MomottoCrash.Story
{
    public class StoryCutStartState : StateBehaviour
    {
        [SerializeField] [Multiline(3)] private string _message;
        [SerializeField] private VideoClip _videoClip;
        [SerializeField] private AudioClip _bgmClip;
        [SerializeField] private AudioClip _seClip;
        [SerializeField] private AudioClip _voiceClip;
        [SerializeField] private int _waitFrame;
        [SerializeField] private StateLink _next;

        [Inject] private RawImage _videoImage;
        [Inject] private VideoPlayer _videoPlayer;
        [Inject] private CommonBgmSource _bgmSource;
        [Inject] private CommonSeSource _seSource;
        [Inject] private CommonVoiceSource _voiceSource;
        [Inject] private TextMeshProUGUI _text;

        private int _elapsedFrame;

        public override void OnStateBegin()
        {
            if (_bgmClip != null)
            {
                _bgmSource.Play(_bgmClip, 1f);
            }

            if (_seClip != null)
            {
                _seSource.Play(_seClip, 1f);
            }

            if (_voiceClip != null)
            {
                _voiceSource.Play(_voiceClip, 1f);
            }

            // Without a video, the shared image is painted black. With one, it is set to white so
            // the video shows untinted.
            if (_videoClip == null)
            {
                _videoImage.color = Color.black;
            }
            else
            {
                _videoImage.color = Color.white;
                _videoPlayer.clip = _videoClip;
                _videoPlayer.Play();
            }

            _elapsedFrame = 0;
            _text.text = _message;
        }

        public override void OnStateUpdate()
        {
            _elapsedFrame++;
            var targetFrameRate = Application.targetFrameRate;
            // Converts updates into 24 fps frames, assuming the game runs at a positive
            // targetFrameRate. At 60, each update counts 0.4 frames, so a _waitFrame of 48 is
            // reached after 120 updates, about two seconds.
            var framesPerUpdate = 24f / targetFrameRate;
            if (_elapsedFrame * framesPerUpdate >= _waitFrame)
            {
                Transition(_next);
            }
        }
    }
}
