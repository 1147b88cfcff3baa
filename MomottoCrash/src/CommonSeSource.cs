/*
 * Plays sound effects on one assigned AudioSource through MornSoundUtil.MornPlayOneShot, with the
 * volume scaled by volumeScale (default 1).
 */
using MornSound;
using UnityEngine;

namespace MomottoCrash
{
    public sealed class CommonSeSource : MonoBehaviour
    {
        [SerializeField] private AudioSource _audioSource;

        public void Play(AudioClip clip, float volumeScale = 1f)
        {
            MornSoundUtil.MornPlayOneShot(_audioSource, clip, volumeScale);
        }
    }
}
