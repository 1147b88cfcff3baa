/*
 * Plays background music on one assigned AudioSource through MornSoundUtil.MornPlay, with the
 * volume scaled by volumeScale (default 1).
 */
using MornSound;
using UnityEngine;

namespace MomottoCrash
{
    public sealed class CommonBgmSource : MonoBehaviour
    {
        [SerializeField] private AudioSource _audioSource;

        public void Play(AudioClip clip, float volumeScale = 1f)
        {
            MornSoundUtil.MornPlay(_audioSource, clip, volumeScale);
        }
    }
}
