/*
 * Turns input into calls on the panel gallery controller. Left and right scroll the pages, and the
 * escape action cycles to the next character. Submit tries to enlarge a complete page. Back either
 * shrinks the enlarged view or leaves the state. Character changes and submit are ignored while
 * the view is enlarged.
 */
using Arbor;
using DG.Tweening;
using MornArbor;
using MornEnum;
using MornUGUI;
using UnityEngine;
using UnityEngine.InputSystem;
using VContainer;

namespace MomottoCrash
{
    [AddComponentMenu("")]
    public class PanelPeaceState : StateBehaviour
    {
        [Inject] OnePlaySaveHolder _saveHolder; 
        [Inject] CommonSeSource _seSource;
        
        [SerializeField] private InputActionReference _right;
        [SerializeField] private InputActionReference _left;
        [SerializeField] private InputActionReference _submit;
        [SerializeField] private InputActionReference _back;
        [SerializeField] private InputActionReference _esc;
        [SerializeField] private StateLink _submitState;
        [SerializeField] private StateLink _backState;
        [SerializeField] private PanelPeaceController _panelPeaceController;
        
        public override void OnStateUpdate()
        {
            
            // Short-circuiting calls MovementPanel only when the input fired, and the sound plays
            // only when it reports an actual move.
            if (_right.action.WasPerformedThisFrame() && _panelPeaceController.MovementPanel(true))
            {
                _seSource.Play(MornUGUIGlobal.I.ButtonCursorClip);
            }
            
            if (_left.action.WasPerformedThisFrame() && _panelPeaceController.MovementPanel(false))
            {
                _seSource.Play(MornUGUIGlobal.I.ButtonCursorClip);
            }

            // Only forward cycling through the characters is offered here.
            if (_esc.action.WasPerformedThisFrame() && !_panelPeaceController.IsExpanded)
            {
                _seSource.Play(MomottoGlobal.I.ButtonChangeClip);
                _panelPeaceController.ChangeCharacter(true);
            }

            if (_submit.action.WasPerformedThisFrame() && !_panelPeaceController.IsExpanded)
            {
                // The sound plays even when the page is incomplete and nothing opens.
                _panelPeaceController.TryExpandPanel();
                _seSource.Play(MomottoGlobal.I.ButtonValueChangeClip);
            }
            
            if (_back.action.WasPerformedThisFrame())
            {
                // Back closes the enlarged view first; only a second back leaves for _backState.
                if (_panelPeaceController.IsExpanded)
                {
                    _panelPeaceController.ShrinkPanel();
                    _seSource.Play(MornUGUIGlobal.I.ButtonCancelClip);
                }
                else
                {
                    Transition(_backState);
                }
            }
        }
    }
}
