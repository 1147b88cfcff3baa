/*
 * Plays the assigned clip through the shared BGM source when the state begins, with no transition
 * of its own.
 */
using Arbor;
using MornSound;
using UnityEngine;
using VContainer;

namespace MomottoCrash.Story
{
    public class StoryPlayBgmState : StateBehaviour
    {
        [Inject] private CommonBgmSource _bgmSource;
        [SerializeField] private AudioClip _bgm;

        public override void OnStateBegin()
        {
            _bgmSource.Play(_bgm, 1f);
        }
    }
}
