/*
 * Shows a frame object and writes the given header into its text; nothing here hides the frame
 * again.
 */
using TMPro;
using UnityEngine;

namespace MomottoCrash.Map
{
    public sealed class MapFrameUI : MonoBehaviour
    {
        [SerializeField] private GameObject _frame;
        [SerializeField] private TMP_Text _text;

        public void SetText(string header)
        {
            _frame.SetActive(true);
            _text.text = header;
        }
    }
}
