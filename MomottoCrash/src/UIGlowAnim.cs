/*
 * Pulses a UI glow filter's strength back and forth across the range set in a shared glow config.
 */
using ChocDino.UIFX;
using MomottoCrash;
using UnityEngine;

namespace MomottoCrash
{
    [RequireComponent(typeof(GlowFilter))]
    public sealed class UIGlowAnim : MonoBehaviour
    {
        [SerializeField] private GlowFilter _glowFilter;
        [SerializeField] private UIGlowConfig _glowConfig;

        private void OnValidate()
        {
            if (_glowFilter == null)
            {
                _glowFilter = GetComponent<GlowFilter>();
            }
        }

        private void Update()
        {
            // The cosine is mapped to 0..1. At a whole number of intervals the value is 1, giving
            // Range.y; half an interval later it is 0, giving Range.x.
            var value = Mathf.Cos(Time.time * Mathf.PI * 2f / _glowConfig.GlowInterval) * 0.5f + 0.5f;
            _glowFilter.Strength = Mathf.Lerp(_glowConfig.Range.x, _glowConfig.Range.y, value);
        }
    }
}
