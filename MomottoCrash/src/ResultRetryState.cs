/*
 * Arbor state for a two-option retry menu. Up selects retry and down selects back to map, each
 * playing the cursor sound and swapping the highlight sprites. Submit plays the confirm sound and
 * follows the link for the current choice. Every entry into the state resets the choice to retry.
 */
using Arbor;
using MornGlobal;
using MornUGUI;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using VContainer;

namespace MomottoCrash
{
    
    public class ResultRetryState : StateBehaviour
    {
        [Inject] CommonSeSource _seSource;
        [SerializeField] InputActionReference _up;
        [SerializeField] InputActionReference _down;
        [SerializeField] StateLink _retry;
        [SerializeField] StateLink _backToMap;

        [SerializeField] Image _selectRetry;
        [SerializeField] Image _selectBackToMap;
        [SerializeField] Sprite _selectable;
        [SerializeField] Sprite _unSelectable;

        /// <summary>
        /// 0 means retry and 1 means back to map; no other value is ever assigned.
        /// </summary>
        int selectIndex;

        public override void OnStateBegin()
        {
            selectIndex = 0;
            _selectRetry.sprite = _selectable;
            _selectBackToMap.sprite =_unSelectable;
        }

        public override void OnStateUpdate()
        {
            if (_up.action.WasPerformedThisFrame())
            {
                _seSource.Play(MornUGUIGlobal.I.ButtonCursorClip,1);
                selectIndex = 0;
                _selectRetry.sprite = _selectable;
                _selectBackToMap.sprite =_unSelectable;
            }

            // Up and down are both checked every frame; if both fire in the same frame, down is
            // applied last and wins.
            if (_down.action.WasPerformedThisFrame())
            {
                _seSource.Play(MornUGUIGlobal.I.ButtonCursorClip,1);
                selectIndex = 1;
                _selectRetry.sprite = _unSelectable;
                _selectBackToMap.sprite =_selectable;
            }

            // Submit is read in the same frame after up and down, so pressing down and submit
            // together confirms back to map.
            if (MornUGUIGlobal.I.InputSubmit.WasPerformedThisFrame())
            {
                _seSource.Play(MornUGUIGlobal.I.ButtonSubmitClip,1);
                switch (selectIndex)
                {
                    case 0:
                        Transition(_retry);
                        break;

                    case 1:
                        Transition(_backToMap);
                        break;
                }
            }
        }
    }
}
