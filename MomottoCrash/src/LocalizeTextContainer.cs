/*
 * Sets a TextMeshPro label's text, font and font material from five per-language strings and a
 * font config, based on the saved language code. It applies once in Awake and again each time
 * SaveManager signals a language change. The subscription is tied to this component's lifetime
 * through AddTo.
 */
using TMPro;
using UniRx;
using UnityEngine;
using VContainer;

namespace MomottoCrash
{
    public class LocalizeTextContainer : MonoBehaviour
    {
        [SerializeField] private string _jp;
        [SerializeField] private string _en;
        [SerializeField] private string _cn;
        [SerializeField] private string _tw;
        [SerializeField] private string _ko;
        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] private LocalizeFontConfig _fontConfig;
        /// <summary>
        /// When set, only the font and material follow the language, and the label keeps the text
        /// it already has.
        /// </summary>
        [SerializeField] private bool isOnlyChangeFont;
        [Inject] private readonly SaveManager _saveManager;

        private void Awake()
        {
            // Uses the injected SaveManager inside Awake, so injection has to happen before Awake
            // runs.
            _saveManager.OnLocalizeChanged.Subscribe(_ =>
            {
                UpdateText();
            }).AddTo(this);
            UpdateText();
        }

        private void UpdateText()
        {
            if (_text == null)
            {
                return;
            }

            var currentLanguage = _saveManager.Current.Language;
            // Each language block stands alone, and at most one matches the code. A null string or
            // an unknown code changes nothing, so the label keeps its earlier text and font.
            if (_jp != null && currentLanguage == "jp")
            {
                if (!isOnlyChangeFont)
                {
                    _text.text = _jp;
                }

                // The font is always replaced when a config is present. The material changes only
                // when the config has one for this language, otherwise the earlier material stays.
                if (_fontConfig != null)
                {
                    _text.font = _fontConfig._jpMain;
                    if (_fontConfig._jpMat != null)
                    {
                        _text.fontMaterial = _fontConfig._jpMat;
                    }
                }
            }

            if (_en != null && currentLanguage == "en")
            {
                if (!isOnlyChangeFont)
                {
                    _text.text = _en;
                }

                if (_fontConfig != null)
                {
                    _text.font = _fontConfig._enMain;
                    if (_fontConfig._enMat != null)
                    {
                        _text.fontMaterial = _fontConfig._enMat;
                    }
                }
            }

            if (_cn != null && currentLanguage == "zh-CN")
            {
                if (!isOnlyChangeFont)
                {
                    _text.text = _cn;
                }

                if (_fontConfig != null)
                {
                    _text.font = _fontConfig._cnMain;
                    if (_fontConfig._cnMat != null)
                    {
                        _text.fontMaterial = _fontConfig._cnMat;
                    }
                }
            }

            if (_tw != null && currentLanguage == "zh-TW")
            {
                if (!isOnlyChangeFont)
                {
                    _text.text = _tw;
                }

                if (_fontConfig != null)
                {
                    _text.font = _fontConfig._twMain;
                    if (_fontConfig._twMat != null)
                    {
                        _text.fontMaterial = _fontConfig._twMat;
                    }
                }
            }

            if (_ko != null && currentLanguage == "ko")
            {
                if (!isOnlyChangeFont)
                {
                    _text.text = _ko;
                }

                if (_fontConfig != null)
                {
                    _text.font = _fontConfig._koMain;
                    if (_fontConfig._koMat != null)
                    {
                        _text.fontMaterial = _fontConfig._koMat;
                    }
                }
            }
        }
    }
}
