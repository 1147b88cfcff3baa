/*
 * Sets the two menu dot images to sprites for the character stored in OnePlaySaveHolder, once in
 * Start.
 */
using UnityEngine;
using UnityEngine.UI;
using VContainer;

namespace MomottoCrash
{
    public class MainMenuDotController : MonoBehaviour
    {
        [Inject] private readonly OnePlaySaveHolder _onePlayHolder;
        [SerializeField] private Image _dotR;
        [SerializeField] private Image _dotL;
        /// <summary>
        /// In each array, element 0 is the right dot and element 1 the left, so each needs at least
        /// two sprites.
        /// </summary>
        [SerializeField] private Sprite[] _dotDaia;
        [SerializeField] private Sprite[] _dotHikaru;
        [SerializeField] private Sprite[] _dotSeika;

        private void Start()
        {
            switch (_onePlayHolder.SelectedCharacter)
            {
                case CharacterType.Daia:
                    _dotR.sprite = _dotDaia[0];
                    _dotL.sprite = _dotDaia[1];
                    break;
                case CharacterType.Hikaru:
                    _dotR.sprite = _dotHikaru[0];
                    _dotL.sprite = _dotHikaru[1];
                    break;
                case CharacterType.Seika:
                    _dotR.sprite = _dotSeika[0];
                    _dotL.sprite = _dotSeika[1];
                    break;
                // Any other value falls back to Daia's sprites.
                default:
                    _dotR.sprite = _dotDaia[0];
                    _dotL.sprite = _dotDaia[1];
                        break;
            }
        }
    }
}
