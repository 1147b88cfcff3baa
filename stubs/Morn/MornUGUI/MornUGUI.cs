// Library replacement (working): the UI settings global (submit/cancel actions, enabled, and the button
// clips) and the UI component the root scope holds.
using MornGlobal;
using UnityEngine;
using UnityEngine.InputSystem;

namespace MornUGUI
{
    public sealed class MornUGUIGlobal : MornGlobalBase<MornUGUIGlobal>
    {
        [SerializeField] private AudioClip _buttonSubmitClip;
        [SerializeField] private AudioClip _buttonCancelClip;
        [SerializeField] private AudioClip _buttonCursorClip;
        private InputAction _inputSubmit;
        private InputAction _inputCancel;

        protected override string ModuleName => "MornUGUI";

        public InputAction InputSubmit => _inputSubmit ??= Enabled("Submit");
        public InputAction InputCancel => _inputCancel ??= Enabled("Cancel");
        public AudioClip ButtonSubmitClip => _buttonSubmitClip;
        public AudioClip ButtonCancelClip => _buttonCancelClip;
        public AudioClip ButtonCursorClip => _buttonCursorClip;

        private static InputAction Enabled(string actionName)
        {
            var action = new InputAction(actionName);
            action.Enable();
            return action;
        }
    }

    public class MornUGUICtrl : MonoBehaviour
    {
    }
}
