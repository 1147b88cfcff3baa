/*
 * At start replaces the configured placeholder in the text with "Ver: " and the application
 * version; for example, 1.2.0 gives Ver: 1.2.0.
 */
using TMPro;
using UnityEngine;

namespace MomottoCrash
{
    public class MenuVersionText : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _text;

        [SerializeField] private string _replaceWord;

        private void Start()
        {
            _text.text = _text.text.Replace(_replaceWord, "Ver: " + Application.version);
        }
    }
}
