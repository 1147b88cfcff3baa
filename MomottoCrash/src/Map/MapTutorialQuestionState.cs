/*
 * On entry, asks the tutorial UI to set up its question display. It does not transition on its
 * own.
 */
using Arbor;
using UnityEngine;
using VContainer;

namespace MomottoCrash.Map
{
    public class MapTutorialQuestionState : StateBehaviour
    {
        [SerializeField]
        private MapTutorialUI _ui;

        public override void OnStateBegin()
        {
            _ui.SetUpQuestion();
        }
    }
}
