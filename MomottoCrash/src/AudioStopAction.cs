/*
 * Arbor state behaviour that stops its AudioSource each time the state begins, whether or not
 * anything is playing.
 */
using Arbor;
using UnityEngine;

namespace MomottoCrash
{
    public class AudioStopAction : StateBehaviour
    {
        [SerializeField] private AudioSource _source;

        public override void OnStateBegin()
        {
            base.OnStateBegin();

            _source.Stop();
        }
    }
}
