/*
 * On entering the final cut-scene state, registers the controller's debug cut scene if the service
 * holds none, then records an end timestamp. It marks the cut scene as read in the current save,
 * writes the save, and tells the service the cut scene has ended.
 */
using Arbor;
using VContainer;

namespace MomottoCrash.CutScene
{
    public sealed class CutSceneEndState : StateBehaviour
    {
        [Inject]
        private FirebaseService _firebaseService;

        [Inject]
        private CutSceneService _service;

        [Inject]
        private SaveManager _saveManager;

        [Inject]
        private CutSceneController _controller;

        public override void OnStateBegin()
        {
            var cutSceneInfo = _service.CutSceneInfo;
            if (cutSceneInfo == null)
            {
                _service.SetCutSceneInfo(_controller.DebugCutScene);
                cutSceneInfo = _service.CutSceneInfo;
            }

            _firebaseService.SetTimeStamp($"CutScene_{cutSceneInfo.name}_End");
            // The read flag is registered before Save, so that flag is included in what is
            // written.
            _service.CutSceneInfo.OnRead(_saveManager.Current);
            _saveManager.Save();
            _service.OnEnd();
        }
    }
}
