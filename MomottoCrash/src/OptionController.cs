/*
 * Keeps one highlighted row among a fixed list of OptionItem rows and forwards value changes to
 * that row; callers drive it through OnCursorChange and OnValueChange.
 */
using UnityEngine;

namespace MomottoCrash
{
    public class OptionController : MonoBehaviour
    {
        [SerializeField] private OptionItem[] _items;

        private int _selectedIndex;

        public void OnValueChange(bool isUp)
        {
            _items[_selectedIndex].OnValueChange(isUp);
        }

        private void Start()
        {
            for (int i = 0; i < _items.Length; i++)
            {
                _items[i].OnDeselect();
            }

            _selectedIndex = 0;
            // Every row is cleared first so that only the first row shows the selected style after
            // startup.
            _items[_selectedIndex].OnSelect();
        }

        public void OnCursorChange(bool isDown)
        {
            _items[_selectedIndex].OnDeselect();
            if (isDown) _selectedIndex++;
            else _selectedIndex--;

            // Clamps rather than wraps: pressing down on the last row reselects that same row.
            if (_selectedIndex >= _items.Length) _selectedIndex = _items.Length - 1;
            if (_selectedIndex < 0) _selectedIndex = 0;

            _items[_selectedIndex].OnSelect();
        }
    }
}
