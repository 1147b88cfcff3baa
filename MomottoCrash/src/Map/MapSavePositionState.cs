/*
 * Writes each character's current step index into the save's map data and saves. MapInitialState
 * reads the same three fields back to place the characters when the map starts.
 */
using Arbor;
using VContainer;

namespace MomottoCrash.Map
{
    public class MapSavePositionState : StateBehaviour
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

            saveMap.LastDaiaStep = daia.CurrentStepIndex;
            saveMap.LastHikaruStep = hikaru.CurrentStepIndex;
            saveMap.LastSeikaStep = seika.CurrentStepIndex;

            _saveManager.Save();
        }
    }
}
