/*
 * Highlights the option menu's three category labels to match whichever panel GameObject is
 * currently active, polling every frame instead of reacting to events. Each check paints the
 * matching label with the selected color from the shared config and the other two with the
 * deselected color. If several panels are active at once, the later check wins, so _other
 * overrides _button, which overrides _main.
 */
using TMPro;
using UnityEngine;

namespace MomottoCrash
{
    public class OptionCategoryTextController : MonoBehaviour
    {
        [SerializeField] private OptionSelectConfig _config;

        [SerializeField] private GameObject _main;
        [SerializeField] private GameObject _button;
        [SerializeField] private GameObject _other;

        [SerializeField] private TextMeshProUGUI _cateMain;
        [SerializeField] private TextMeshProUGUI _cateButton;
        [SerializeField] private TextMeshProUGUI _cateOther;

        private void Update()
        {
            if (_main.activeSelf)
            {
                _cateMain.color = _config._selectedColor;
                _cateButton.color = _config._deselectedColor;
                _cateOther.color = _config._deselectedColor;
            }

            if (_button.activeSelf)
            {
                _cateMain.color = _config._deselectedColor;
                _cateButton.color = _config._selectedColor;
                _cateOther.color = _config._deselectedColor;
            }

            if (_other.activeSelf)
            {
                _cateMain.color = _config._deselectedColor;
                _cateButton.color = _config._deselectedColor;
                _cateOther.color = _config._selectedColor;
            }

            // When no panel is active, label colors and visibility are left untouched; otherwise
            // all three labels are switched on, and nothing here hides them again.
            if (_main.activeSelf != true && _button.activeSelf != true && _other.activeSelf != true) return;
            _cateMain.gameObject.SetActive(true);
            _cateButton.gameObject.SetActive(true);
            _cateOther.gameObject.SetActive(true);
        }
    }
}
