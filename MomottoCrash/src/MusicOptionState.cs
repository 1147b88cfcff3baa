/*
 * Handles input on the music options screen each frame. Left and right change the value of the row
 * under the cursor, up and down move the cursor, and the option or cancel key returns to the
 * previous state. Every action plays its sound before calling MusicOptionController.
 */
using Arbor;
using MornGlobal;
using MornSound;
using MornUGUI;
using UnityEngine;
using UnityEngine.InputSystem;
using VContainer;

namespace MomottoCrash
{
    [AddComponentMenu("")]
    public class MusicOptionState : StateBehaviour
    {
        [Inject] private CommonSeSource _seSource;

        [SerializeField] private InputActionReference _option;

        [SerializeField] private InputActionReference _left;

        [SerializeField] private InputActionReference _right;

        [SerializeField] private InputActionReference _up;

        [SerializeField] private InputActionReference _down;

        [SerializeField] private StateLink _previous;

        [SerializeField] private MusicOptionController _optionController;

        /// <summary>
        /// The checks are independent, so several can run in one frame. The return check comes
        /// last, so a value change made in that frame still happens before leaving.
        /// </summary>
        public override void OnStateUpdate()
        {
            if (_left.action.WasPerformedThisFrame())
            {
                _seSource.Play(MomottoGlobal.I.ButtonValueChangeClip);
                _optionController.OnValueChange(false);
            }

            if (_right.action.WasPerformedThisFrame())
            {
                _seSource.Play(MomottoGlobal.I.ButtonValueChangeClip);
                _optionController.OnValueChange(true);
            }

            if (_up.action.WasPerformedThisFrame())
            {
                _seSource.Play(MornUGUIGlobal.I.ButtonCursorClip);
                // Up passes false, which OnCursorChange treats as moving toward index 0.
                _optionController.OnCursorChange(false);
            }

            if (_down.action.WasPerformedThisFrame())
            {
                _seSource.Play(MornUGUIGlobal.I.ButtonCursorClip);
                _optionController.OnCursorChange(true);
            }

            if (_option.action.WasPerformedThisFrame() || MornUGUIGlobal.I.InputCancel.WasPerformedThisFrame())
            {
                _seSource.Play(MornUGUIGlobal.I.ButtonCancelClip);
                Transition(_previous);
            }
        }
    }
}
