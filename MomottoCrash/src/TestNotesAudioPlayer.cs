/*
 * Component holding an injected sound-effect source and three audio clips assigned in the
 * inspector.
 */
using MomottoCrash;
using UnityEngine;
using VContainer;

namespace MomottoCrash
{
    public class TestNotesAudioPlayer : MonoBehaviour
    {
        [Inject]
        private CommonSeSource _sound;
        
        [SerializeField]
        private AudioClip _soulGood, _virusGood, _catGood;

        public void Play(string key)
        {
        }
    }
}
