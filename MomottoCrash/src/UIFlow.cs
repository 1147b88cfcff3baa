/*
 * Keeps a RectTransform bobbing up and down on a sine wave around its starting anchored position,
 * using a shared flow config.
 */
using UnityEngine;

namespace MomottoCrash
{
    public sealed class UIFlow : MonoBehaviour
    {
        [SerializeField] private RectTransform _flowRect;
        [SerializeField] private UIFlowConfig _flowConfig;

        private Vector2 _cachedAnchoredPos;
        private float _flowStartTime;

        private void Awake()
        {
            // The start position is cached once, so each frame's offset is applied to it rather
            // than piling onto the last frame.
            _cachedAnchoredPos = _flowRect.anchoredPosition;
        }

        private void Update()
        {
            // With FlowInterval 2 and FlowPower 10, one cycle lasts 2 seconds and the offset peaks
            // at +10 half a second in.
            var y = Mathf.Sin((Time.time - _flowStartTime) * Mathf.PI * 2f / _flowConfig.FlowInterval) * _flowConfig.FlowPower;
            _flowRect.anchoredPosition = _cachedAnchoredPos + new Vector2(0f, y);
        }
    }
}
