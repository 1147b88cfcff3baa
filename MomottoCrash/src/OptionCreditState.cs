/*
 * Arbor state that shows credit pages as sprites in a window, pages left and right, and returns to
 * the previous state on cancel. OnStateBegin opens the window and draws the current page.
 * OnStateUpdate reads input each frame and passes page moves to OnPageChange, which redraws the
 * image and counter together.
 */
using MornGlobal;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Arbor;
using MornUGUI;
using TMPro;
using VContainer;

namespace MomottoCrash
{
    [AddComponentMenu("")]
    public class OptionCreditState : StateBehaviour
    {
        [SerializeField]
        private InputActionReference _left;

        [SerializeField] private InputActionReference _right;

        [SerializeField]
        private GameObject _window;

        [SerializeField] private StateLink _previous;

        [SerializeField]
        private Image _credit;

        [SerializeField] private TextMeshProUGUI _pageCount;

        [SerializeField] private Sprite[] _creditSprites;

        [Inject] private CommonSeSource _seSource;

        /// <summary>
        /// Not reset in OnStateBegin, so entering the state again reopens the page last viewed.
        /// </summary>
        private int _currentIdx;

        public override void OnStateBegin()
        {
            _window.gameObject.SetActive(true);

            _credit.sprite = _creditSprites[_currentIdx];
            // The counter is one-based: index 0 with three sprites reads "1/3".
            _pageCount.text = (_currentIdx + 1) + "/" + _creditSprites.Length;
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
                // The window is hidden before leaving because OnStateBegin only ever shows it.
                _window.gameObject.SetActive(false);
                Transition(_previous);
            }
        }

        public void OnPageChange(bool isRight)
        {
            if (isRight) _currentIdx++;
            else _currentIdx--;

            // Clamps at both ends instead of wrapping, so pressing right on the last page keeps it
            // there.
            if (_currentIdx >= _creditSprites.Length) _currentIdx = _creditSprites.Length - 1;
            if (_currentIdx < 0) _currentIdx = 0;

            _credit.sprite = _creditSprites[_currentIdx];
            _pageCount.text = (_currentIdx + 1) + "/" + _creditSprites.Length;
        }
    }
}
