/*
 * Tracks which OptionOtherItem row is highlighted and forwards submit to it, returning that row's
 * action code for the caller to act on.
 */
using UnityEngine;

namespace MomottoCrash
{
    public class OptionOtherController : MonoBehaviour
    {
        [SerializeField] private OptionOtherItem[] _items;

        private int _selectedIndex;

        private void Start()
        {
            for (int i = 0; i < _items.Length; i++)
            {
                _items[i].OnDeselect();
            }

            _selectedIndex = 0;
            // Only the first row is highlighted, after every row has been cleared.
            _items[_selectedIndex].OnSelect();
        }

        public void OnCursorChange(bool isDown)
        {
            _items[_selectedIndex].OnDeselect();
            if (isDown) _selectedIndex++;
            else _selectedIndex--;

            // Clamped, so moving past either end keeps the current row selected.
            if (_selectedIndex >= _items.Length) _selectedIndex = _items.Length - 1;
            if (_selectedIndex < 0) _selectedIndex = 0;

            _items[_selectedIndex].OnSelect();
        }

        public int OnAction()
        {
            // Passes through whatever code the row reports; OptionOtherItem uses -1 for rows that
            // need no transition.
            return _items[_selectedIndex].OnAction();
        }
    }
}
