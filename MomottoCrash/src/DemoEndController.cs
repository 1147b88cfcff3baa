/*
 * Runs a two-entry end-of-demo menu: a wishlist entry and a return-to-title entry. Both texts stay
 * hidden until ShowText is called. MovementCursor stores which entry is chosen and dims the other
 * one. SelectedCursor acts on the stored choice and reports it back to the caller.
 */
using UnityEngine;

namespace MomottoCrash
{
    public class DemoEndController : MonoBehaviour
    {
        [SerializeField] private TMPro.TextMeshProUGUI _textWish;
        [SerializeField] private TMPro.TextMeshProUGUI  _textReturnTitle;
        private bool _isSelectWishlist;
        
        private void Start()
        {
            _textWish.gameObject.SetActive(false);
            _textReturnTitle.gameObject.SetActive(false);
            _isSelectWishlist = true;
            MovementCursor(_isSelectWishlist);
        }

        public void ShowText()
        {
            Debug.Log("showtext");
            _textWish.gameObject.SetActive(true);
            _textReturnTitle.gameObject.SetActive(true);
        }

        public void MovementCursor(bool isUp)
        {
            _isSelectWishlist = isUp;
            if (isUp)
            {
                _textWish.color = Color.white;
                // The chosen entry is opaque white and the other is white at alpha 0.5; passing
                // true picks the wishlist entry.
                _textReturnTitle.color = new Color(1f,1f,1f,0.5f);
            }
            else
            {
                _textWish.color = new Color(1f, 1f, 1f, 0.5f);
                _textReturnTitle.color = Color.white;
            }
        }

        public bool SelectedCursor()
        {
            if (_isSelectWishlist)
            {
                // The store page opens in the Steam overlay when the Steam wrapper reports it is
                // initialized, and in the system browser otherwise.
                if (MornSteam.MornSteamManager.Initialized)
                {
                    Steamworks.SteamFriends.ActivateGameOverlayToWebPage("https://store.steampowered.com/app/YOUR_APP_ID/",
                      Steamworks.EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Default);
                }
                else
                {
                    Application.OpenURL("https://store.steampowered.com/app/YOUR_APP_ID/");
                }
            }
            // True means the wishlist page was opened and the menu stays open; false means the
            // return-to-title entry was picked.
            return _isSelectWishlist;
        }
    }
}
