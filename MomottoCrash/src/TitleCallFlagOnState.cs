/*
 * Sets the shared NeedTitleCall flag when the state begins, so the next title-call
 * PlayRandomAudioProcess plays a voice again.
 */
using Arbor;
using VContainer;

namespace MomottoCrash
{
    public class TitleCallFlagOnState : StateBehaviour
    {
        [Inject] private OnePlaySaveHolder _onePlaySaveHolder;

        public override void OnStateBegin()
        {
            _onePlaySaveHolder.NeedTitleCall = true;
        }
    }
}
