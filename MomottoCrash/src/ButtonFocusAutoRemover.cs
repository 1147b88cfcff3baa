/*
 * Pointer-exit handler that drops the EventSystem selection when the pointer leaves this object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace MomottoCrash
{
    /// <summary>
    /// フォーカス中のボタンからマウスカーソルが離れたらフォーカスを手放す
    /// </summary>
    public class ButtonFocusAutoRemover : MonoBehaviour, IPointerExitHandler
    {
        public void OnPointerExit(PointerEventData eventData)
        {
            var current = EventSystem.current;
            // The selection is cleared only if this object holds it, so leaving a button that is
            // not selected does not remove focus from another one.
            if (current.currentSelectedGameObject == gameObject)
            {
                current.SetSelectedGameObject(null);
            }
        }
    }
}
