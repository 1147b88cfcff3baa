/*
 * Handles input on the options screen. It shows the option panel on entry. Each frame, left and
 * right change the value, and up and down move the cursor. The _cLeft and _cRight actions jump to
 * sibling states, and cancel returns to the previous state. Every handled input plays its own
 * sound before it acts.
 */
using Arbor;
using DG.Tweening;
using MornEnum;
using MornUGUI;
using UnityEngine;
using UnityEngine.InputSystem;
using VContainer;

namespace MomottoCrash
{
    public class OptionState : StateBehaviour
    {
        [SerializeField] private InputActionReference _left;
        [SerializeField] private InputActionReference _right;
        [SerializeField] private InputActionReference _up;
        [SerializeField] private InputActionReference _down;
        [SerializeField] private InputActionReference _cLeft;
        [SerializeField] private InputActionReference _cRight;
        [SerializeField] private OptionController _optionController;
        [SerializeField] private StateLink _previous;
        [SerializeField] private StateLink _buttonSetting;
        [SerializeField] private StateLink _other;
        
        [Inject] CommonSeSource _seSource;

        public override void OnStateBegin()
        {
            _optionController.gameObject.SetActive(true);
        }

        public override void OnStateUpdate()
        {
            //キャラ変更
            if (_cLeft.action.WasPerformedThisFrame())
            {
                _seSource.Play(MomottoGlobal.I.ButtonChangeClip);
                // _cLeft leads to _other and _cRight leads to _buttonSetting, and each hides the
                // option panel before the transition.
                _optionController.gameObject.SetActive(false);
                Transition(_other);
            }
            if (_cRight.action.WasPerformedThisFrame())
            {
                _seSource.Play(MomottoGlobal.I.ButtonChangeClip);
                _optionController.gameObject.SetActive(false);
                Transition(_buttonSetting);
            }

            //値変更
            if (_left.action.WasPerformedThisFrame())
            {
                _seSource.Play(MomottoGlobal.I.ButtonValueChangeClip);
                // Left passes false and right passes true to the controller's value change.
                _optionController.OnValueChange(false);
            }

            if (_right.action.WasPerformedThisFrame())
            {
                _seSource.Play(MomottoGlobal.I.ButtonValueChangeClip);
                _optionController.OnValueChange(true);
            }

            //カーソル変更
            if (_up.action.WasPerformedThisFrame())
            {
                _seSource.Play(MornUGUIGlobal.I.ButtonCursorClip);
                // Up passes false and down passes true, so the flag reads as "move down".
                _optionController.OnCursorChange(false);
            }

            if (_down.action.WasPerformedThisFrame())
            {
                _seSource.Play(MornUGUIGlobal.I.ButtonCursorClip);
                _optionController.OnCursorChange(true); 
            }

            //前のState
            if (MornUGUIGlobal.I.InputCancel.WasPerformedThisFrame())
            {
                // Cancel comes from the shared UI input rather than from a field of this state, so
                // it follows the global cancel binding.
                _seSource.Play(MornUGUIGlobal.I.ButtonCancelClip);
                Transition(_previous);
            }
        }
    }
}
