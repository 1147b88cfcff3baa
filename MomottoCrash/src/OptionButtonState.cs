/*
 * Arbor state that shows the option button settings object on entry and checks input each frame to
 * leave. The left and right actions play the change sound, hide the object, and move to the main
 * or the other state. Cancel plays the cancel sound and returns to the previous state but leaves
 * the object active.
 */
using Arbor;
using DG.Tweening;
using MornGlobal;
using MornUGUI;
using UnityEngine;
using UnityEngine.InputSystem;
using VContainer;

namespace MomottoCrash
{
    [AddComponentMenu("")]
    public class OptionButtonState : StateBehaviour
    {
        [SerializeField] private InputActionReference _cLeft;
        [SerializeField] private InputActionReference _cRight;
        [SerializeField] private GameObject _optionButtonSettingObject;
        [SerializeField]private StateLink _previous;
        [SerializeField] private StateLink _main;
        [SerializeField] private StateLink _other;
        [Inject] private CommonSeSource _seSource;

        public override void OnStateBegin()
        {
            _optionButtonSettingObject.SetActive(true);
        }


        public override void OnStateUpdate()
        {
            // WasPerformedThisFrame is true only on the frame the action is performed, so holding
            // the input does not repeat the transition.
            if (_cLeft.action.WasPerformedThisFrame())
            {
                _seSource.Play(MomottoGlobal.I.ButtonChangeClip);
                _optionButtonSettingObject.SetActive(false);
                Transition(_main);
            }
            if (_cRight.action.WasPerformedThisFrame())
            {
                _seSource.Play(MomottoGlobal.I.ButtonChangeClip);
                _optionButtonSettingObject.SetActive(false);
                Transition(_other);
            }
            
            if (MornUGUIGlobal.I.InputCancel.WasPerformedThisFrame())
            {
                _seSource.Play(MornUGUIGlobal.I.ButtonCancelClip);
                Transition(_previous);
            }
        }
    }
}
