using MornInput;
using TMPro;
using UnityEngine;
using VContainer;

namespace MomottoCrash
{
    /// <summary>
    /// Rebuilds the key-guide text every frame, so icons follow the current input device.
    /// </summary>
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
                var s = _settings[i];
                var iconToReturn = "";
                foreach (var str in s.GetIcon(_input))
                {
                    iconToReturn += str;
                }

                if (i != 0)
                {
                    // A full-width space separates entries, and no separator comes before the
                    // first one.
                    text += "　";
                } 
                if(!_noText)
                    text +=iconToReturn+"  "+ s._key.Get(_saveManager.Current.Language);
                else
                    text += iconToReturn;
            }

            _text.text =  text ;
        }
    }
}
