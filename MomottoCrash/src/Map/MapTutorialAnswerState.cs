/*
 * On entry, asks the tutorial UI to set up its answer display. It does not transition on its own.
 */
using Arbor;
using UnityEngine;
using VContainer;

namespace MomottoCrash.Map
{
    public class MapTutorialAnswerState : StateBehaviour
    {
        [SerializeField]
        private MapTutorialUI _ui;

        public override void OnStateBegin()
        {
            _ui.SetUpAnswer();
        }
    }
}
