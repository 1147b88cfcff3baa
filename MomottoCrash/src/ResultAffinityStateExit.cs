/*
 * Arbor state that branches away as soon as it begins. Free play goes to _onFreePlayMode. Story
 * mode goes to _onStoryModeFailed when the latest clear type is Failed and the debug skip flag is
 * off, hiding the character comment first; otherwise it goes to _onStoryModeSuccess.
 */
using Arbor;
using UnityEngine;
using VContainer;

namespace MomottoCrash
{
    [AddComponentMenu("")]
    public class ResultAffinityStateExit : StateBehaviour
    {
        [Inject] private OnePlaySaveHolder _saveHolder;

        [SerializeField] private StateLink _onFreePlayMode;
        [SerializeField] private StateLink _onStoryModeSuccess;
        [SerializeField] private StateLink _onStoryModeFailed;

        [SerializeField] private ResultInfoSettingController _resultInfo;

        public override void OnStateBegin()
        {
            if (_saveHolder.IsStoryMode)
            {
                // With DebugForceResultSkip set, a failed story play still takes the success link.
                if (_saveHolder.LatestMusicClearType == MusicClearType.Failed&&!_saveHolder.DebugForceResultSkip)
                {
                    _resultInfo.HideCharacterComment();
                    Transition(_onStoryModeFailed);
                }
                else
                {
                    Transition(_onStoryModeSuccess);
                }
            }
            else
            {
                Transition(_onFreePlayMode);
            }
        }
    }
}
