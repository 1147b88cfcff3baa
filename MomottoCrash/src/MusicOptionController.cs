/*
 * Keeps a cursor over a fixed list of music option rows. Moving it deselects the old row, clamps
 * the index to the list and selects the new row, showing that row's description. Value changes go
 * to the row under the cursor.
 */
using TMPro;
using UnityEngine;

namespace MomottoCrash
{
    public class MusicOptionController : MonoBehaviour
    {
        [SerializeField] private MusicOptionItem[] _items;
        [SerializeField] private TextMeshProUGUI _description;

        private int _selectedIndex;

        public void OnValueChange(bool isUp)
        {
            _items[_selectedIndex].OnValueChange(isUp);
        }

        private void Start()
        {
            for (var i = 0; i < _items.Length; i++)
            {
                _items[i].OnDeselect();
            }

            _selectedIndex = 0;

            _description.text = _items[_selectedIndex].OnSelect();
        }

        public void OnCursorChange(bool isDown)
        {
            _items[_selectedIndex].OnDeselect();
            if (isDown)
            {
                _selectedIndex++;
            }
            else
            {
                _selectedIndex--;
            }

            // The cursor stops at the ends rather than wrapping: with four rows, down at index 3
            // stays at 3.
            if (_selectedIndex >= _items.Length) _selectedIndex = _items.Length - 1;
            if (_selectedIndex < 0) _selectedIndex = 0;

            _description.text = _items[_selectedIndex].OnSelect();
        }
    }
}
