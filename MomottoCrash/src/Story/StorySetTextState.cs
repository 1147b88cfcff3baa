/*
 * Shows its message as soon as the state begins, then moves to the next link once the span from
 * _frameStart to _frameEnd has passed, counted in 24 fps frames.
 */
using Arbor;
using MornSound;
using TMPro;
using UnityEngine;
using VContainer;

namespace MomottoCrash.Story
{
    /// <summary>
    /// 指定したフレームでテキストを変更する
    /// </summary>
    public class StorySetTextState : StateBehaviour
    {
        [Inject] private TextMeshProUGUI _text;
        [SerializeField] [Multiline(3)] private string _message;
        [SerializeField] private int _frameStart;
        [SerializeField] private int _frameEnd;

        [SerializeField] private StateLink _next;

        private int _elapsedFrame;

        public override void OnStateBegin()
        {
            _elapsedFrame = 0;
            _text.text = _message;
        }

        public override void OnStateUpdate()
        {
            _elapsedFrame++;
            var targetFrameRate = Application.targetFrameRate;
            var framesPerUpdate = 24f / targetFrameRate;
            // Only the length of the span matters. A start of 10 and an end of 58 wait 48 frames,
            // which is 120 updates at 60 fps. An end at or before the start moves on at the first
            // update.
            var frame = _frameEnd - _frameStart;
            if (_elapsedFrame * framesPerUpdate >= frame)
            {
                Transition(_next);
            }
        }
    }
}
