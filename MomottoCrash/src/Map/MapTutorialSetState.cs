/*
 * When the current step has a tutorial music memo, passes it to the one-play holder together with
 * the step's regular music memo. Steps without one leave the holder unchanged.
 */
using Arbor;
using VContainer;

namespace MomottoCrash.Map
{
    public class MapTutorialSetState : StateBehaviour
    {
        [Inject]
        private MapLifetimeScope.MapService _mapService;

        [Inject]
        private OnePlaySaveHolder _onePlaySaveHolder;

        public override void OnStateBegin()
        {
            if (_mapService.CurrentStepRp.Value.TutorialMusicMemo != null)
            {
                var question = _mapService.CurrentStepRp.Value.MusicMemo;
                var tutorial = _mapService.CurrentStepRp.Value.TutorialMusicMemo;
                _onePlaySaveHolder.SetTutorial(tutorial, question);
            }
        }
    }
}
