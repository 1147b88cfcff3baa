/*
 * Runs the end-of-demo state: it reveals the menu texts on entry. Each frame, up and down move the
 * menu's highlight with a sound, and submit runs the chosen entry. The state leaves for the next
 * state only when the submitted entry is not the wishlist one.
 */
using Arbor;
using MornEnum;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;
using VContainer;

namespace MomottoCrash
{
    [AddComponentMenu("")]
    public class DemoEndState : StateBehaviour
    {
        [Inject] OnePlaySaveHolder _saveHolder; 
        [Inject] CommonSeSource _seSource;
        
        [SerializeField] private AudioClip _updownClip;
        [SerializeField] private InputActionReference _up;
        [SerializeField] private InputActionReference _down;
        [SerializeField] private InputActionReference _submit;
        [SerializeField] private StateLink _nextState;
        [SerializeField] private DemoEndController _demoEndController;
        
        

        public override void OnStateBegin()
        {
            base.OnStateBegin();
            _demoEndController.ShowText();
        }
        
        public override void OnStateUpdate()
        {
            if (_up.action.WasPerformedThisFrame())
            {
                _seSource.Play(_updownClip);
                _demoEndController.MovementCursor(true);
            }

            // Down is checked after up, so pressing both in one frame leaves the lower entry
            // selected.
            if (_down.action.WasPerformedThisFrame())
            {
                _seSource.Play(_updownClip);
                _demoEndController.MovementCursor(false);
            }

            if (_submit.action.WasPerformedThisFrame())
            {
                //WishList
                if (!_demoEndController.SelectedCursor())
                {
                    // SelectedCursor returns false only for the return-to-title entry; on the
                    // wishlist entry it opens the store page and the state stays where it is.
                    Transition(_nextState);
                }
            }
        }
    }
}
