/*
 * First cut-scene state. It picks the cut scene to play, falling back to the controller's debug
 * cut scene when the service holds none. It records a start timestamp, loads the cut scene into
 * the controller, and transitions once loading has finished.
 */
using Arbor;
using UnityEngine;
using VContainer;

namespace MomottoCrash.CutScene
{
    public sealed class CutSceneInitialState : StateBehaviour
    {
        [Inject]
        private FirebaseService _firebaseService;

        [Inject]
        private CutSceneService _service;

        [Inject]
        private CutSceneController _controller;

        [SerializeField]
        private StateLink _nextState;

        public override async void OnStateBegin()
        {
            var cutSceneInfo = _service.CutSceneInfo;
            if (cutSceneInfo == null)
            {
                _service.SetCutSceneInfo(_controller.DebugCutScene);
                cutSceneInfo = _service.CutSceneInfo;
            }

            _firebaseService.SetTimeStamp($"CutScene_{cutSceneInfo.name}_Start");
            // The load is bound to CancellationTokenOnEnd. If this state ends first, the
            // preparation wait is cancelled and the transition is not reached.
            await _controller.LoadAsync(_service.CutSceneInfo, CancellationTokenOnEnd);
            Transition(_nextState);
        }
    }
}
