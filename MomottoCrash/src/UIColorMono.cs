/*
 * Tints an Image with one color while the object is selected in the event system and with another
 * while it is not.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MomottoCrash
{
    [RequireComponent(typeof(Image))]
    public class UIColorMono : MonoBehaviour, ISelectHandler, IDeselectHandler
    {
        [SerializeField] private Image _target;
        [SerializeField] private Color _selected = Color.white;
        [SerializeField] private Color _unselected = Color.gray;

        private void Awake()
        {
            // Starts in the unselected color.
            OnDeselect(null);
        }

        public void OnSelect(BaseEventData eventData)
        {
            _target.color = _selected;
        }

        public void OnDeselect(BaseEventData eventData)
        {
            _target.color = _unselected;
        }

        private void Reset()
        {
            // Fills the target with the Image on this object when the component is added or reset
            // in the editor.
            _target = GetComponent<Image>();
        }
    }
}
