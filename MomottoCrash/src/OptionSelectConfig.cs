/*
 * Shared style asset holding the selected and deselected colors and cursor sprites that option
 * rows and category labels read to draw their highlight states.
 */
using UnityEngine;

namespace MomottoCrash
{
    [CreateAssetMenu(fileName = "OptionSelectConfig", menuName = "Scriptable Objects/OptionSelectConfig")]
    public class OptionSelectConfig : ScriptableObject
    {
        public Color _selectedColor;
        public Color _deselectedColor;
        public Sprite _selectedCursor;
        public Sprite _deselectedCursor;
    }
}
