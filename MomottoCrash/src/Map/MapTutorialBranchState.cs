/*
 * On entry, goes to the tutorial question flow when the current step has a tutorial music memo and
 * its cut scene is not yet marked read in the save. Otherwise it goes straight to the normal
 * state. Once CutSceneEndState marks that cut scene read, the tutorial route is no longer taken.
 */
using Arbor;
using UnityEngine;
using VContainer;

namespace MomottoCrash.Map
{
    public class MapTutorialBranchState : StateBehaviour
    {
        [SerializeField]
        private StateLink _normalState;

        [SerializeField]
        private StateLink _hasTutorialState;

        [Inject]
        private MapLifetimeScope.MapService _mapService;

        [Inject]
        private SaveManager _saveManager;

        public override void OnStateBegin()
        {
            var step = _mapService.CurrentStepRp.Value;
            // ステップにチュートリアルがあり、まだ見ていなかったらチュートリアルの問答へ
            if (step.TutorialMusicMemo != null && !step.CutSceneInfo.IsRead(_saveManager.Current))
            {
                Transition(_hasTutorialState);
            }
            else
            {
                Transition(_normalState);
            }
        }
    }
}
