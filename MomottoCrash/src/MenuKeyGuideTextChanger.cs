/*
 * Rewrites key guide placeholders in a text for the current input scheme. Each frame it checks the
 * scheme and, only when it has changed, rebuilds the text from the original template using the
 * gamepad or keyboard wording of every ButtonGuide.
 */
using MornInput;
using TMPro;
using UnityEngine;
using VContainer;

namespace MomottoCrash
{
    public class MenuKeyGuideTextChanger : MonoBehaviour
    {
        [Inject] private IMornInput _input;
        [SerializeField] private ButtonGuide[] _guide;

        [System.Serializable]
        public class ButtonGuide
        {
            public string _replaceWord;
            public string _gamepad;
            public string _keyboard;
        }

        private string _cachedControlScheme;

        [SerializeField] private TextMeshProUGUI _text;
        private string _chachedText;

        private void Start()
        {
            // Keeping the untouched template lets each rebuild find the placeholders again after
            // an earlier replacement removed them.
            _chachedText = _text.text;
        }

        void Update()
        {
            var scheme = _input.CurrentScheme;

            if (_cachedControlScheme == scheme) return;

            var str = _chachedText;

            // Only the exact scheme name Gamepad picks the gamepad wording; every other scheme
            // uses the keyboard wording.
            if (scheme == "Gamepad")
            {
                foreach (var g in _guide)
                {
                    str = str.Replace(g._replaceWord, g._gamepad);
                }
            }
            else
            {
                foreach (var g in _guide)
                {
                    str = str.Replace(g._replaceWord, g._keyboard);
                }
            }
            _text.text = str;
            _cachedControlScheme = scheme;
        }
    }
}
