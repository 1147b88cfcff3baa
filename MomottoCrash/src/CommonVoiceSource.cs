/*
 * Plays voice clips on one assigned AudioSource through MornSoundUtil.MornPlay and can stop them.
 */
using MornSound;
using UnityEngine;

namespace MomottoCrash
{
    public sealed class CommonVoiceSource : MonoBehaviour
    {
        [SerializeField] private AudioSource _audioSource;

        public void Play(AudioClip clip, float volumeScale = 1f)
        {
            MornSoundUtil.MornPlay(_audioSource, clip, volumeScale);
            // Set after MornPlay so that voices never loop, whatever looping state the helper or
            // the source had before.
            _audioSource.loop = false;
        }

        public void Stop()
        {
            if (_audioSource.isPlaying)
            {
                _audioSource.Stop();
            }
        }
    }
}
