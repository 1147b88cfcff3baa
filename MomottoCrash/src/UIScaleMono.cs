/*
 * Enlarges a RectTransform while it is selected in the event system and puts it back when it is
 * deselected, by multiplying either its size or its local scale.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MomottoCrash
{
    [RequireComponent(typeof(RectTransform))]
    public class UIScaleMono : MonoBehaviour, ISelectHandler, IDeselectHandler
    {
        [SerializeField] private RectTransform _rectTransform;
        [SerializeField] private ScaleType _scaleType;
        [SerializeField] private float _scale = 1.1f;

        enum ScaleType
        {
            WidthAndHeight,
            Scale,
        }
        
        private Vector3 _defaultScale;

        private void Awake()
        {
            // Captures the resting size from whichever property the scale type uses; the 2D
            // sizeDelta is widened to a Vector3 with z set to 0.
            _defaultScale = _scaleType == ScaleType.Scale ? _rectTransform.localScale : (Vector3)_rectTransform.sizeDelta;
            OnDeselect(null);
        }

        public void OnSelect(BaseEventData eventData)
        {
            switch (_scaleType)
            {
                case ScaleType.WidthAndHeight:
                    // The resting size is read again on each select. A 200 by 50 rect with _scale
                    // 1.1 grows to 220 by 55, and the next deselect writes 200 by 50 back.
                    _defaultScale = _rectTransform.sizeDelta;
                    _rectTransform.sizeDelta = _defaultScale * _scale;
                    return;
                case ScaleType.Scale:
                    _defaultScale = _rectTransform.localScale;
                    _rectTransform.localScale = _defaultScale * _scale;
                    return;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void OnDeselect(BaseEventData eventData)
        {
            switch (_scaleType)
            {
                case ScaleType.WidthAndHeight:
                    // Assigning the stored Vector3 to sizeDelta drops its z, restoring only width
                    // and height.
                    _rectTransform.sizeDelta = _defaultScale;
                    return;
                case ScaleType.Scale:
                    _rectTransform.localScale = _defaultScale;
                    return;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void Reset()
        {
            _rectTransform = GetComponent<RectTransform>();
        }
    }
}
