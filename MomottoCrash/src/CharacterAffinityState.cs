/*
 * Arbor state that steps the affinity animation forward once on entering the state, and again on
 * each confirm press while no animation is running. It leaves through _next when
 * CharacterAffinityController.ProceedAnimation returns true.
 */
using Arbor;
using MornGlobal;
using MornUGUI;
using UnityEngine;
using UnityEngine.InputSystem;
using VContainer;

namespace MomottoCrash
{
    public class CharacterAffinityState : StateBehaviour
    {
        [Inject] CommonSeSource _seSource;
        [SerializeField] InputActionReference _inputAction;
        [SerializeField] StateLink _next;
        [SerializeField] CharacterAffinityController _affinityController;
        [SerializeField] float _sliderTweenDuration = 0.5f;
        [SerializeField] float _levelChangeDelay = 0.3f;

        public override void OnStateBegin()
        {
            _affinityController.ProceedAnimation(_sliderTweenDuration, _levelChangeDelay);
        }

        public override void OnStateUpdate()
        {
            // Presses during a running animation are ignored, so a tween is never cut short, and
            // the submit sound plays only for accepted presses.
            if (_inputAction.action.WasPerformedThisFrame() && !_affinityController.IsAnimating())
            {
                _seSource.Play(MornUGUIGlobal.I.ButtonSubmitClip,1);
                // 親密度アニメーションを進める
                if (_affinityController.ProceedAnimation(_sliderTweenDuration, _levelChangeDelay))
                {
                    Transition(_next);
                }
            }
        }
    }
}
