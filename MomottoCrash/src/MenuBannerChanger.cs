/*
 * Picks the banner sprite once at start from the game mode stored for the current play: the story
 * banner in Story mode, the free banner otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using VContainer;

namespace MomottoCrash
{
    public class MenuBannerChanger : MonoBehaviour
    {
        [Inject] private OnePlaySaveHolder _saveHolder;
        [SerializeField] private Image _banner;
        [SerializeField] private Sprite _freeBanner;
        [SerializeField] private Sprite _storyBanner;

        private void Start()
        {
            switch (_saveHolder.CurrentGameMode)
            {
                case GameMode.Story:
                    _banner.sprite = _storyBanner;
                    break;
                case GameMode.FreePlay:
                    _banner.sprite = _freeBanner;
                    break;
                // Any mode other than Story or FreePlay falls back to the free banner.
                default:
                    _banner.sprite = _freeBanner;
                    break;
            }
        }
    }
}
