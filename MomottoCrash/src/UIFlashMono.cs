/*
 * Receives the event system's submit event for this object and holds an inspector-assigned Image
 * reference.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MomottoCrash
{
    public class UIFlashMono : MonoBehaviour, ISubmitHandler
    {
        [SerializeField] private Image _image;

        public void OnSubmit(BaseEventData eventData)
        {
        }
    }
}
