/*
 * Arbor state that starts the cut scene controller on entry, advances it on every update, and
 * follows _nextState once IsPlaying turns false.
 */
using Arbor;
using UnityEngine;
using VContainer;

namespace MomottoCrash.CutScene
{
    public class CutScenePlayState : StateBehaviour
    {
        [Inject] private CutSceneController _controller;
        [SerializeField] private StateLink _nextState;

        public override void OnStateBegin()
        {
            _controller.PlayStart();
        }

        public override void OnStateUpdate()
        {
            _controller.PlayUpdate();
            // This is checked after PlayUpdate, so the frame in which playback finishes
            // transitions straight away.
            if (!_controller.IsPlaying)
                Transition(_nextState);
        }
    }
}
