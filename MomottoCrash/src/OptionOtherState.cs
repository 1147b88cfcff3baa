/*
 * Arbor state for the Other tab of the options menu, turning input into cursor moves, tab switches
 * and transitions into sub-screens. _cLeft and _cRight hide the list and move to the button or
 * main tab. Up and down move the cursor, and cancel returns to _previous. Submit asks
 * OptionOtherController for an action code: codes 0 to 3 enter the license, credit and two delete
 * states and hide the list and key guide. OnStateBegin shows both again whenever this state is
 * entered.
 */
using MornGlobal;
using UnityEngine;
using UnityEngine.InputSystem;
using Arbor;
using MornUGUI;
using VContainer;

namespace MomottoCrash
{
    public class OptionOtherState : StateBehaviour
    {
        [SerializeField]
        private InputActionReference _up;

        [SerializeField] private InputActionReference _down;
        [SerializeField] private InputActionReference _cLeft;
        [SerializeField] private InputActionReference _cRight;

        [SerializeField] private OptionOtherController _otherController;


        [SerializeField] private StateLink _previous;
        [SerializeField] private StateLink _button;
        [SerializeField] private StateLink _main;
        [SerializeField] private StateLink _license;
        [SerializeField] private StateLink _credit;
        [SerializeField] private StateLink _deleteAll;
        [SerializeField] private StateLink _deleteStory;

        [Inject] private CommonSeSource _seSource;

        [SerializeField] private GameObject _keyGuideMain;

        public override void OnStateBegin()
        {
            _otherController.gameObject.SetActive(true);
            _keyGuideMain.SetActive(true);
        }

        public override void OnStateUpdate()
        {
            // Every input check runs in the same frame, so several inputs at once can each play a
            // sound and request a transition.
            if (_cLeft.action.WasPerformedThisFrame())
            {
                _seSource.Play(MomottoGlobal.I.ButtonChangeClip);

                _otherController.gameObject.SetActive(false);
                Transition(_button);
            }

            if (_cRight.action.WasPerformedThisFrame())
            {
                _seSource.Play(MomottoGlobal.I.ButtonChangeClip);

                _otherController.gameObject.SetActive(false);
                Transition(_main);
            }

            if (_up.action.WasPerformedThisFrame())
            {
                _seSource.Play(MornUGUIGlobal.I.ButtonCursorClip);
                _otherController.OnCursorChange(false);
            }

            if (_down.action.WasPerformedThisFrame())
            {
                _seSource.Play(MornUGUIGlobal.I.ButtonCursorClip);
                _otherController.OnCursorChange(true);
            }

            // キャンセル
            if (MornUGUIGlobal.I.InputCancel.WasPerformedThisFrame())
            {
                // Cancel leaves the list and key guide active, unlike the tab switches, which hide
                // the list.
                _seSource.Play(MornUGUIGlobal.I.ButtonCancelClip);
                Transition(_previous);
            }

            // 決定
            if (MornUGUIGlobal.I.InputSubmit.WasPerformedThisFrame())
            {
                _seSource.Play(MornUGUIGlobal.I.ButtonSubmitClip);

                // Codes come from OptionOtherItem.OnAction; -1 (guidelines) matches no case, so
                // only the submit sound plays and the state stays.
                switch (_otherController.OnAction())
                {
                    case 0:
                        Transition(_license);
                        // Hiding the list and key guide here pairs with OnStateBegin, which turns
                        // both back on whenever this state is entered again.
                        _otherController.gameObject.SetActive(false);
                        _keyGuideMain.SetActive(false);
                        break;

                    case 1:
                        Transition(_credit);
                        _otherController.gameObject.SetActive(false);
                        _keyGuideMain.SetActive(false);
                        break;

                    case 2:
                        Transition(_deleteAll);
                        _otherController.gameObject.SetActive(false);
                        _keyGuideMain.SetActive(false);
                        break;

                    case 3:
                        Transition(_deleteStory);
                        _otherController.gameObject.SetActive(false);
                        _keyGuideMain.SetActive(false);
                        break;
                }
            }
        }
    }
}
