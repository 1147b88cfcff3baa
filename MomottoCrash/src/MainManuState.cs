/*
 * Arbor state for the main menu. Up and down move the cursor in MainMenuController. Submit plays
 * the big submit sound, notifies the chosen item, stores the index in OnePlaySaveHolder and moves
 * to the linked state for that row.
 */
using System;
using Arbor;
using MornGlobal;
using MornUGUI;
using UnityEngine;
using UnityEngine.InputSystem;
using VContainer;
namespace MomottoCrash
{
    [AddComponentMenu("")]
    public class MainManuState : StateBehaviour
    {
        [Inject] private readonly OnePlaySaveHolder _onePlayHolder;
        [Inject] private readonly CommonSeSource _seSource;
        [SerializeField] private InputActionReference _up;
        [SerializeField] private InputActionReference _down;
        [SerializeField] private MainMenuController _menuController;
        [SerializeField] private StateLink _story;
        [SerializeField] private StateLink _free;
        [SerializeField] private StateLink _panel;
        [SerializeField] private StateLink _option;
        [SerializeField] private StateLink _exit;

        public override void OnStateUpdate()
        {
            if (_up.action.WasPerformedThisFrame())
            {
                _seSource.Play(MornUGUIGlobal.I.ButtonCursorClip,1.0f);
                // false means up, which lowers the index; true means down.
                _menuController.OnCursorChange(false);
            }

            if (_down.action.WasPerformedThisFrame())
            {
                _seSource.Play(MornUGUIGlobal.I.ButtonCursorClip,1.0f);
                _menuController.OnCursorChange(true);
            }

            if (MornUGUIGlobal.I.InputSubmit.WasPerformedThisFrame())
            {
                _seSource.Play(MomottoGlobal.I.ButtonSubmitBigClip,1.0f);
                _menuController.OnSubmit();
                // Stored before leaving so MainMenuController.Start can put the cursor back on
                // this row when the menu is entered again.
                _onePlayHolder.LatestSelectMainmenuIndex = _menuController.SelectedIndex;
                // Rows 0 to 4 map to story, free play, panel, option and exit. Any other index
                // throws, so the controller must have no more than five items.
                switch (_menuController.SelectedIndex)
                {
                    case 0:
                        Transition(_story);
                        break;

                    case 1:
                        Transition(_free);
                        break;
                    case 2:
                        Transition(_panel);
                        break;

                    case 3:
                        Transition(_option);
                        break;

                    case 4:
                        Transition(_exit);
                        break;

                    default:
                        throw new ArgumentOutOfRangeException(nameof(_menuController.SelectedIndex),
                            _menuController.SelectedIndex,
                            "Unexpected menu index.");
                }
            }
        }
    }
}
