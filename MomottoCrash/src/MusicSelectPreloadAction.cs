/*
 * When the Arbor state begins, tells the linked music select state to set its current music index,
 * apply the difficulty, then activate the music panel, in that order.
 */
using Arbor;
using VContainer;

namespace MomottoCrash
{
    public class MusicSelectPreloadAction : StateBehaviour
    {
        [Inject] private OnePlaySaveHolder _saveHolder;
        [Inject] private SaveManager _saveManager;

        [UnityEngine.SerializeField]
        private MusicSelectState _state;

        public override void OnStateBegin()
        {
            _state.SetCurrentMusicIndex();
            _state.ChangeDifficulity();
            _state.MusicPanelActivate();
        }
    }
}
