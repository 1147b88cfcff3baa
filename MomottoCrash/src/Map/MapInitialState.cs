/*
 * On entry, places each of the three map characters on its last saved step index, passing true to
 * SetStep for all three. The state only sets positions and does not transition.
 */
using Arbor;
using VContainer;

namespace MomottoCrash.Map
{
    public class MapInitialState : StateBehaviour
    {
        [Inject]
        private MapLifetimeScope.MapService _service;

        [Inject]
        private SaveManager _saveManager;

        public override void OnStateBegin()
        {
            base.OnStateBegin();
            var saveMap = _saveManager.Current.MapData;
            var daia = _service.Daia;
            var hikaru = _service.Hikaru;
            var seika = _service.Seika;
            daia.SetStep(saveMap.LastDaiaStep, true);
            hikaru.SetStep(saveMap.LastHikaruStep, true);
            seika.SetStep(saveMap.LastSeikaStep, true);
        }
    }
}
