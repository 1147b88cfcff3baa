/*
 * Rebuilds the key-guide line every frame from the configured settings, so the icons follow the
 * current input device through IMornInput. Each entry is its icons, optionally followed by its
 * label in the saved language.
 */
using MornInput;
using TMPro;
using UnityEngine;
using VContainer;

namespace MomottoCrash
{
    public class KeyGuideController : MonoBehaviour
    {
        [Inject] private readonly IMornInput _input;
        [Inject] private readonly SaveManager _saveManager;
        
        [SerializeField] private KeyGuideSettings[] _settings;
        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] private bool _noText;
        private void Update()
        {
            var text = "";
            for (var i = 0; i < _settings.Length; i++)
            {
                var setting = _settings[i];
                var icons = "";
                foreach (var str in setting.GetIcon(_input))
                {
                    icons += str;
                }

                if (i != 0)
                {
                    text += "　";
                } 
                if(!_noText)
                    text +=icons+"  "+ setting._key.Get(_saveManager.Current.Language);
                else
                    text += icons;
            }

            _text.text =  text ;
        }
    }
}
