/*
 * Asset holding the glow pulse settings for UIGlowAnim: seconds per pulse, and the strength range,
 * with x at the low point and y at the peak.
 */
using UnityEngine;

namespace MomottoCrash
{
    [CreateAssetMenu(fileName = "UIGlowConfig", menuName = "MomottoCrash/UIGlowConfig")]
    public sealed class UIGlowConfig : ScriptableObject
    {
        [SerializeField] private float _glowInterval;
        [SerializeField] private Vector2 _range;

        public float GlowInterval => _glowInterval;

        public Vector2 Range => _range;
    }
}
