/*
 * Chooses the next state from the current music and the save holder. Tutorial songs split on story
 * mode. Destroy-mode songs split on whether the latest clear type is Failed, but only in story
 * mode. Everything else, including destroy mode outside story mode, takes the normal link.
 */
using Arbor;
using UnityEngine;
using VContainer;

namespace MomottoCrash
{
    public class GameStoryBranchState : StateBehaviour
    {
        [Inject] private GameService _gameService;
        [Inject] private OnePlaySaveHolder _saveHolder;
        [SerializeField] private StateLink _isNormal;
        [SerializeField] private StateLink _isDestroy_notClear;
        [SerializeField] private StateLink _isDestroy_clear;
        [SerializeField] private StateLink _isTutoiral;
        [SerializeField] private StateLink _isTutoiral_Story;

        public override void OnStateBegin()
        {
            if (_gameService.Music.isTutorial)
            {
                if (_saveHolder.IsStoryMode)
                {
                    Transition(_isTutoiral_Story);
                }
                else
                {
                    Transition(_isTutoiral);
                }
            }
            else if (_gameService.Music.isDestroyMode && _saveHolder.IsStoryMode)
            {
                // Any clear type other than Failed counts as cleared.
                if (_saveHolder.LatestMusicClearType == MusicClearType.Failed)
                {
                    Transition(_isDestroy_notClear);
                }
                else
                {
                    Transition(_isDestroy_clear);
                }
            }
            else
            {
                Transition(_isNormal);
            }
        }
    }
}
