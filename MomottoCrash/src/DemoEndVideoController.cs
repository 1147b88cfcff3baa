/*
 * Starts, when the component starts, the end-of-demo video that matches the character stored in
 * the injected play-save holder.
 */
using UnityEngine;
using UnityEngine.Video;
using VContainer;

namespace MomottoCrash
{
    public class DemoEndVideoController : MonoBehaviour
    {
        [Inject] OnePlaySaveHolder _saveHolder; 
        [SerializeField] private VideoPlayer _player;
        [SerializeField] private VideoClip _clipDaia;
        [SerializeField] private VideoClip _clipHikaru;
        [SerializeField] private VideoClip _clipSeika;
        
        
        
        void Start()
        {
            switch(_saveHolder.SelectedCharacter)
            {
                case CharacterType.Daia:
                    _player.clip = _clipDaia;
                    break;
                case CharacterType.Hikaru:
                    _player.clip = _clipHikaru;
                    break;
                case CharacterType.Seika:
                    _player.clip = _clipSeika;
                    break;
            }
            // A character outside the three cases leaves whatever clip the player already held,
            // and that clip still plays.
            _player.Play();
        }
    }
}
