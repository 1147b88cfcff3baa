/*
 * At start shows a small sprite of the character chosen for the current play, one sprite per
 * character, then resizes the image to fit that sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using VContainer;

namespace MomottoCrash
{
    public class MusicSelectMiniCharacter : MonoBehaviour
    {
        [Inject] private OnePlaySaveHolder _saveHolder;
        [SerializeField] private Image _character;

        [SerializeField] private Sprite _daia;
        [SerializeField] private Sprite _hikaru;
        [SerializeField] private Sprite _seika;

        private void Start()
        {
            switch (_saveHolder.SelectedCharacter)
            {
                case CharacterType.Daia:
                    _character.sprite = _daia;
                    break;
                case CharacterType.Hikaru:
                    _character.sprite = _hikaru;
                    break;
                case CharacterType.Seika:
                    _character.sprite = _seika;
                    break;
            }

            // A character with no case keeps the image's existing sprite, which is still resized
            // here.
            _character.SetNativeSize();
        }
    }
}
