/*
 * Arbor state that pages through license texts stored as strings, showing one page at a time in a
 * window that stays open for the state's lifetime. OnStateBegin opens the window and draws the
 * current page. OnStateUpdate plays a cursor sound and calls OnPageChange for left or right.
 * Cancel hides the window before returning to _previous.
 */
using MornGlobal;
using UnityEngine;
using UnityEngine.InputSystem;
using Arbor;
using MornUGUI;
using TMPro;
using VContainer;

namespace MomottoCrash
{
    [AddComponentMenu("")]
    public class OptionLicenseState : StateBehaviour
    {
        [SerializeField] private GameObject _window;

        [SerializeField] private StateLink _previous;

        [Multiline(10)]
        [SerializeField] private string[] _licenseText;

        [SerializeField] private TextMeshProUGUI _text;

        [Inject] private CommonSeSource _seSource;

        [SerializeField]
        private InputActionReference _left;

        [SerializeField] private InputActionReference _right;

        [SerializeField] private TextMeshProUGUI _pageCount;

        /// <summary>
        /// Kept across visits because OnStateBegin does not reset it, so the last page read
        /// reappears.
        /// </summary>
        private int _currentIdx;


        public override void OnStateBegin()
        {
            _window.gameObject.SetActive(true);
            _text.text = _licenseText[_currentIdx];
            // The counter is one-based: index 1 of four texts reads "2/4".
            _pageCount.text = (_currentIdx + 1) + "/" + _licenseText.Length;
        }

        public override void OnStateUpdate()
        {
            if (_left.action.WasPerformedThisFrame())
            {
                _seSource.Play(MornUGUIGlobal.I.ButtonCursorClip);

                OnPageChange(false);
            }

            if (_right.action.WasPerformedThisFrame())
            {
                _seSource.Play(MornUGUIGlobal.I.ButtonCursorClip);

                OnPageChange(true);
            }

            // キャンセル
            if (MornUGUIGlobal.I.InputCancel.WasPerformedThisFrame())
            {
                _seSource.Play(MornUGUIGlobal.I.ButtonCancelClip);
                _window.gameObject.SetActive(false);
                Transition(_previous);
            }
        }

        public void OnPageChange(bool isRight)
        {
            if (isRight) _currentIdx++;
            else _currentIdx--;

            // Clamped, not wrapped: left on the first page stays on the first page.
            if (_currentIdx >= _licenseText.Length) _currentIdx = _licenseText.Length - 1;
            if (_currentIdx < 0) _currentIdx = 0;

            _text.text = _licenseText[_currentIdx];
            _pageCount.text = (_currentIdx + 1) + "/" + _licenseText.Length;
        }
    }
}
