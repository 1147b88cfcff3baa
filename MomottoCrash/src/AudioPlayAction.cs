/*
 * Arbor state behaviour that starts its AudioSource when the state begins. It skips Play if the
 * source is already playing, so re-entering the state does not restart the clip.
 */
using Arbor;
using UnityEngine;

namespace MomottoCrash
{
    public class AudioPlayAction : StateBehaviour
    {
        [SerializeField] private AudioSource _source;

        public override void OnStateBegin()
        {
            base.OnStateBegin();

            if (!_source.isPlaying)
            {
                _source.Play();
            }
        }
    }
}
