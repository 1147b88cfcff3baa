/*
 * Bobs a RectTransform on a sine wave only while the object is selected, using the shared flow
 * config. Otherwise it holds the rect at its starting anchored position.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace MomottoCrash
{
    /// <summary>
    /// 選択中にフワフワ動かすスクリプト
    /// </summary>
    public sealed class UISelectedFlow : MonoBehaviour, ISelectHandler, IDeselectHandler
    {
        [SerializeField] private RectTransform _flowRect;
        [SerializeField] private UIFlowConfig _flowConfig;

        private Vector2 _cachedAnchoredPos;
        private bool _isFlowing;
        private float _flowStartTime;

        private void Awake()
        {
            _cachedAnchoredPos = _flowRect.anchoredPosition;
        }

        public void OnSelect(BaseEventData eventData)
        {
            _isFlowing = true;
            // Restarting the clock on each select makes every bob begin at offset zero and rise
            // first.
            _flowStartTime = Time.time;
        }

        public void OnDeselect(BaseEventData eventData)
        {
            _isFlowing = false;
        }

        private void Update()
        {
            if (_isFlowing)
            {
                var y = Mathf.Sin((Time.time - _flowStartTime) * Mathf.PI * 2f / _flowConfig.FlowInterval) * _flowConfig.FlowPower;
                _flowRect.anchoredPosition = _cachedAnchoredPos + new Vector2(0f, y);
            }
            else
            {
                // Writing the cached position every frame while not selected snaps the rect back
                // as soon as selection ends.
                _flowRect.anchoredPosition = _cachedAnchoredPos;
            }
        }
    }
}
