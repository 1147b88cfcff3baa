/*
 * Branches on entry. When the boss step can be executed and is not yet cleared, it follows the
 * last link. Otherwise, including after the boss is cleared, it follows the normal link.
 */
using Arbor;
using UnityEngine;
using VContainer;

namespace MomottoCrash.Map
{
    public class MapLastBranchState : StateBehaviour
    {
        [Inject]
        private MapLifetimeScope.MapService _service;

        [SerializeField]
        private StateLink _normal;

        [SerializeField]
        private StateLink _last;

        public override void OnStateBegin()
        {
            if (_service.BossStep.CanExecute() && !_service.BossStep.IsCleared())
            {
                Transition(_last);
            }
            else
            {
                Transition(_normal);
            }
        }
    }
}
