/*
 * On entry in story mode, sets the save holder's music back to its cached music when one is
 * cached.
 */
using Arbor;
using VContainer;

namespace MomottoCrash {
    public class GameTutorialEndState : StateBehaviour {
        [Inject] private OnePlaySaveHolder _saveHolder;

        public override void OnStateBegin() {
            if (_saveHolder.IsStoryMode && _saveHolder.CachedMusic != null) {
                _saveHolder.SetMusic(_saveHolder.CachedMusic);
            }
        }
    }
}
