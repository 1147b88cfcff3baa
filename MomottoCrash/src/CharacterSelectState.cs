/*
 * Arbor state for the character select screen. On entry it has the controller restore the saved
 * character. Each frame it turns left and right input into swipes and submit into a confirmed
 * choice and a move to _next, unless that character is locked. Cancel moves to _previous. On exit
 * it stops the voice that the controller started.
 */
using Arbor;
using MornGlobal;
using MornUGUI;
using UnityEngine;
using UnityEngine.InputSystem;
using VContainer;

namespace MomottoCrash
{
    public class CharacterSelectState: StateBehaviour
    {
        [Inject] private readonly CommonSeSource _seSource;
        [Inject] private readonly CommonVoiceSource _voiceSource;
        [SerializeField] private CharacterSelectController _characterSelectCtrl;
        [SerializeField] private InputActionReference _left;
        [SerializeField] private InputActionReference _right;
        [SerializeField] private StateLink _next;
        [SerializeField] private StateLink _previous;
        /// <summary>
        /// Per-character lock flags. A false flag still lets the character be browsed, but
        /// submitting on that character is refused.
        /// </summary>
        [SerializeField] private bool _canSelectDaia;
        [SerializeField] private bool _canSelectHikaru;
        [SerializeField] private bool _canSelectSeika;
        public override void OnStateBegin()
        {
            base.OnStateBegin();
            _characterSelectCtrl.Init();
        }
        public override void OnStateUpdate()
        {
            // Left and right are checked on their own, so both can fire in the same frame and
            // cancel each other's move.
            if (_left.action.WasPerformedThisFrame())
            {
                _seSource.Play(MomottoGlobal.I.ButtonChangeClip, 1.0f);
                _characterSelectCtrl.SwipeToLeft();
            }

            if (_right.action.WasPerformedThisFrame())
            {
                _seSource.Play(MomottoGlobal.I.ButtonChangeClip, 1.0f);
                _characterSelectCtrl.SwipeToRight();
            }
            if (MornUGUIGlobal.I.InputSubmit.WasPerformedThisFrame())
            {
                // Refuses the submit when the character shown is locked, playing the NG sound
                // instead.
                if ((!_canSelectDaia && _characterSelectCtrl.GetSelectedCharacter() == CharacterType.Daia)
                    || (!_canSelectHikaru && _characterSelectCtrl.GetSelectedCharacter() == CharacterType.Hikaru)
                    || (!_canSelectSeika && _characterSelectCtrl.GetSelectedCharacter() == CharacterType.Seika))
                {
                    _seSource.Play(MomottoGlobal.I.ButtonNgClip, 1.0f);
                    // Returning here also skips the cancel check for this frame.
                    return;
                } 
                _seSource.Play(MornUGUIGlobal.I.ButtonSubmitClip,1.0f);
                // Confirms the choice before the transition so the holder is up to date when the
                // next state starts.
                _characterSelectCtrl.OnSelect();
                Transition(_next);
            }
            if (MornUGUIGlobal.I.InputCancel.WasPerformedThisFrame())
            {
                _seSource.Play(MornUGUIGlobal.I.ButtonCancelClip,1.0f);
                Transition(_previous);
            }
        }
        public override void OnStateEnd()
        {
            // Cuts off any introduction voice still playing so it doesn't carry over into the next
            // screen.
            _voiceSource.Stop();
        }
    }
}
