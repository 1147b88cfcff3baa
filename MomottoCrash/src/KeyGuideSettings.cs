/*
 * Asset holding a localized label and two icon key lists, returning the gamepad list when the
 * input's current scheme is exactly "Gamepad".
 */
using MornInput;
using MornLocalize;
using UnityEngine;

namespace MomottoCrash
{
    [CreateAssetMenu(fileName = "KeyGuide_", menuName = "ScriptableObject/KeyGuideを作成")]
    public class KeyGuideSettings : ScriptableObject
    {
        public MornLocalizeString _key;
        [SerializeField] private string[] _iconKeyGamepad;
        [SerializeField] private string[] _iconKeyKeyboard;
        
        public string[] GetIcon(IMornInput input)
        {
            // Any other scheme name falls back to the keyboard icons.
            if (input.CurrentScheme == "Gamepad")
            {
                return _iconKeyGamepad;
            }
            else
            {
                return _iconKeyKeyboard;
            }
        }
    }
}
