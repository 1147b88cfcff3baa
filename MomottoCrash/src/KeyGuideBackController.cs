/*
 * Places the key-guide background image at a position set per language. The position is chosen
 * once in Start from the saved language code.
 */
using UnityEngine;
using UnityEngine.UI;
using VContainer;

namespace MomottoCrash
{
    public class KeyGuideBackController : MonoBehaviour
    {
        [Inject] private readonly SaveManager _saveManager;

        [SerializeField] private Image _keyGuideBack;
        [SerializeField] private Vector2 _positionJp;
        [SerializeField] private Vector2 _positionEn;
        [SerializeField] private Vector2 _posiitonZh;
        [SerializeField] private Vector2 _positionTw;
        [SerializeField] private Vector2 _positionKr;

        private void Start()
        {
            // Codes other than these five leave the image where the scene placed it. Because this
            // runs only in Start, a later language change won't move it.
            switch (_saveManager.Current.Language)
            {
                case "jp":
                    _keyGuideBack.rectTransform.anchoredPosition = _positionJp;
                    break;
                case "en":
                    _keyGuideBack.rectTransform.anchoredPosition = _positionEn;
                    break;
                case "zh-CN":
                    _keyGuideBack.rectTransform.anchoredPosition = _posiitonZh;
                    break;
                case "zh-TW":
                    _keyGuideBack.rectTransform.anchoredPosition = _positionTw;
                    break;
                case "ko":
                    _keyGuideBack.rectTransform.anchoredPosition = _positionKr;
                    break;
            }
        }
    }
}
