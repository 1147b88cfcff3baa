/*
 * Leaves the screen as it is and moves to the next link once the span from _frameStart to
 * _frameEnd has passed, counted in 24 fps frames.
 */
using Arbor;
using TMPro;
using UnityEngine;
using VContainer;

namespace MomottoCrash.Story
{
    public class StoryWaitState : StateBehaviour
    {
        [Inject] private TextMeshProUGUI _text;
        [SerializeField] private int _frameStart;
        [SerializeField] private int _frameEnd;
        [SerializeField] private StateLink _next;

        private int _elapsedFrame;

        public override void OnStateBegin()
        {
            _elapsedFrame = 0;
        }

        public override void OnStateUpdate()
        {
            _elapsedFrame++;
            var targetFrameRate = Application.targetFrameRate;
            // At 30 fps, each update counts 0.8 frames, so a 24-frame span passes after 30
            // updates, one second.
            var framesPerUpdate = 24f / targetFrameRate;
            var frame = _frameEnd - _frameStart;
            if (_elapsedFrame * framesPerUpdate >= frame)
            {
                Transition(_next);
            }
        }
    }
}
