/*
 * Arbor state for a confirm dialog that erases save data only after Yes is submitted a set number
 * of times. OnStateBegin resets focus to No and clears the press counter. OnStateUpdate moves
 * focus with left and right and counts Yes presses down on screen. On reaching _deletePushCount it
 * calls the SaveManager reset chosen by _category and follows the _delete link. Submitting on No,
 * or pressing cancel, closes the window and returns to _previous.
 */
using DG.Tweening;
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
    public class OptionDeleteDataState : StateBehaviour
    {
        public enum DeleteCategory
        {
            All = 0,
            Story = 1
        }

        [SerializeField]
        private GameObject _window;

        [SerializeField] private StateLink _previous;
        [SerializeField] private StateLink _delete;

        [Inject] private CommonSeSource _seSource;

        /// <summary>
        /// Index 0 of each pair is the focused look and index 1 the unfocused look; the code keeps
        /// one of each pair active.
        /// </summary>
        [SerializeField] private GameObject[] _yesButton;
        [SerializeField] private GameObject[] _noButton;

        [SerializeField] private TextMeshProUGUI _countDown;

        [SerializeField]
        private InputActionReference _left;

        [SerializeField] private InputActionReference _right;

        /// <summary>
        /// False means No has focus; every state entry starts there, so the first submit after
        /// opening cancels instead of counting.
        /// </summary>
        private bool _focusYes;
        private int _yesButtonPushCount;

        /// <summary>
        /// Number of Yes submits needed; with the default of 10, three presses leave the countdown
        /// reading 7.
        /// </summary>
        [SerializeField] private int _deletePushCount = 10;

        [SerializeField] private AudioClip _deleteClip;

        [Inject] private SaveManager _saveManager;
        [Inject] private OnePlaySaveHolder _onePlaySaveHolder;
        [SerializeField] private DeleteCategory _category;

        public override void OnStateBegin()
        {
            _focusYes = false;
            _yesButton[0].SetActive(false);
            _yesButton[1].SetActive(true);
            _noButton[0].SetActive(true);
            _noButton[1].SetActive(false);

            _yesButtonPushCount = 0;

            _window.gameObject.SetActive(true);

            _countDown.text = _deletePushCount.ToString();
        }

        public override void OnStateUpdate()
        {
            if (_left.action.WasPerformedThisFrame())
            {
                _seSource.Play(MornUGUIGlobal.I.ButtonCursorClip);

                _focusYes = false;
                _yesButton[0].SetActive(false);
                _yesButton[1].SetActive(true);
                _noButton[0].SetActive(true);
                _noButton[1].SetActive(false);
            }

            if (_right.action.WasPerformedThisFrame())
            {
                _seSource.Play(MornUGUIGlobal.I.ButtonCursorClip);
                _focusYes = true;
                _yesButton[0].SetActive(true);
                _yesButton[1].SetActive(false);
                _noButton[0].SetActive(false);
                _noButton[1].SetActive(true);
            }

            // _deleteClip plays on every submit, including a submit on No, which then also plays
            // the cancel clip.
            if (MornUGUIGlobal.I.InputSubmit.WasPerformedThisFrame())
            {
                _seSource.Play(_deleteClip);

                if (_focusYes)
                {
                    _yesButtonPushCount++;
                    // The counter shows presses remaining, not presses made.
                    _countDown.text = (_deletePushCount - _yesButtonPushCount).ToString();
                    // Brief scale punch on the focused Yes graphic as feedback for each counted
                    // press.
                    _yesButton[0].transform.DOPunchScale(Vector3.one * 0.1f, 0.2f);
                    // Reached on the final press, e.g. the 10th of 10; Story calls ResetStoryData,
                    // and any other category calls ResetData.
                    if (_yesButtonPushCount >= _deletePushCount)
                    {
                        _seSource.Play(MomottoGlobal.I.ButtonSubmitBigClip);
                        if (_category == DeleteCategory.Story) _saveManager.ResetStoryData();
                        else
                            _saveManager.ResetData();
                        // The window is not hidden on this path, unlike the two exits back to
                        // _previous.
                        Transition(_delete);
                    }
                }
                else
                {
                    _seSource.Play(MornUGUIGlobal.I.ButtonCancelClip);
                    _window.gameObject.SetActive(false);
                    Transition(_previous);
                }
            }

            // キャンセル
            if (MornUGUIGlobal.I.InputCancel.WasPerformedThisFrame())
            {
                _seSource.Play(MornUGUIGlobal.I.ButtonCancelClip);
                _window.gameObject.SetActive(false);
                Transition(_previous);
            }
        }
    }
}
