/*
 * Plays the clip stored in _se through the shared voice source when the state begins, with no
 * transition of its own.
 */
using Arbor;
using MornSound;
using UnityEngine;
using VContainer;

namespace MomottoCrash.Story
{
    public class StoryPlayVoiceState : StateBehaviour
    {
        [Inject] private CommonVoiceSource _voiceSource;
        [SerializeField] private AudioClip _se;

        public override void OnStateBegin()
        {
            _voiceSource.Play(_se, 1f);
        }
    }
}
