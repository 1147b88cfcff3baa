/*
 * Chooses the cut-scene flow's next state on entry. If submit reads as pressed when the state
 * begins, it follows the debug link; otherwise it follows the normal link.
 */
using Arbor;
using UnityEngine;
using VContainer;

namespace MomottoCrash.CutScene
{
    public class CutSceneBranchState : StateBehaviour
    {
        [SerializeField]
        private StateLink _normal;

        [SerializeField]
        private StateLink _debug;

        [Inject]
        private InputUtil _input;

        public override void OnStateBegin()
        {
            if (_input.SubmitPressed)
            {
                Transition(_debug);
            }
            else
            {
                Transition(_normal);
            }
        }
    }
}
