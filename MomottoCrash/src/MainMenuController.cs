/*
 * Holds the main menu cursor over an array of MainMenuItem, telling each item when it gains or
 * loses selection or is submitted. The starting row comes from OnePlaySaveHolder, and
 * MainManuState reads SelectedIndex to pick a transition.
 */
using UnityEngine;
using VContainer;

namespace MomottoCrash
{
    public class MainMenuController : MonoBehaviour
    {
        [SerializeField] private MainMenuItem[] _items;
        private int _selectedIndex;
        [Inject] private readonly OnePlaySaveHolder _onePlayHolder;

        public int SelectedIndex => _selectedIndex;

        private void Start()
        {
            for (var i = 0; i < _items.Length; i++)
            {
                _items[i].OnDeselect();
            }

            // The stored index must be within _items, since it is used without a check.
            _selectedIndex = _onePlayHolder.LatestSelectMainmenuIndex;
            _items[_selectedIndex].OnSelect();
        }

        /// <summary>
        /// Clamps at the ends rather than wrapping. With five items, down from index 4 gives 5,
        /// which is clamped back to 4, and the same item is deselected and selected again.
        /// </summary>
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

            if (_selectedIndex >= _items.Length)
            {
                _selectedIndex = _items.Length - 1;
            }

            if (_selectedIndex < 0)
            {
                _selectedIndex = 0;
            }

            _items[_selectedIndex].OnSelect();
        }

        public void OnSubmit()
        {
            _items[_selectedIndex].OnSubmit();
        }
    }
}
