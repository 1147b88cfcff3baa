/*
 * Entered on pause: it pauses the beat controller, then polls the pause input every frame and,
 * when pressed, plays the submit sound and follows the resume link.
 */
using Arbor;
using MornBeat;
using MornUGUI;
using UnityEngine;
using VContainer;
using MornGlobal;

namespace MomottoCrash
{
    public class GamePauseInitialState : StateBehaviour
    {
        [Inject] private CommonSeSource _seSource;
        [Inject] private InputUtil _input;
        [Inject] private MornBeatControllerMono _beatController;
        public override void OnStateBegin()
        {
            _beatController.Pause(false);
        }


        [SerializeField] private StateLink _resumeStateLink;

        public override void OnStateUpdate()
        {
            if (_input.PausePressed)
            {
                _seSource.Play(MornGlobalBase<MornUGUIGlobal>.I.ButtonSubmitClip);
                Transition(_resumeStateLink);
            }
        }
    }
}
