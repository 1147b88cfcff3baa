/*
 * Plays a sound clip on every beat from the injected beat controller, to check audio timing.
 */
using MornBeat;
using UniRx;
using UnityEngine;
using VContainer;

namespace MomottoCrash
{
    public class GameSoundTester : MonoBehaviour
    {
        [Inject] MornBeatControllerMono _beatController;
        [SerializeField] AudioSource _audioSource;
        [SerializeField] AudioClip _clip;

        private void Start()
        {
            // AddTo ends the subscription when this component is destroyed.
            _beatController.PlayModule.OnBeat.Subscribe(_ =>
            {
                PlaySe();
            }).AddTo(this);
        }

        public void PlaySe()
        {
            _audioSource.PlayOneShot(_clip);
        }
    }
}
