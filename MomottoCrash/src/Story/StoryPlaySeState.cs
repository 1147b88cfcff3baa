/*
 * Plays the assigned clip through the shared sound-effect source when the state begins, with no
 * transition of its own.
 */
using Arbor;
using MornSound;
using UnityEngine;
using VContainer;

namespace MomottoCrash.Story
{
    public class StoryPlaySeState : StateBehaviour
    {
        [Inject] private CommonSeSource _seSource;
        [SerializeField] private AudioClip _se;

        public override void OnStateBegin()
        {
            _seSource.Play(_se, 1f);
        }
    }
}
