/*
 * Asset holding the outline glow's period in seconds and its alpha range, read by
 * CharacterSelectedMat.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace MomottoCrash
{
    [CreateAssetMenu(fileName = "CharacterSelectedMatConfig", menuName = "MomottoCrash/CharacterSelectedMatConfig")]
    public sealed class CharacterSelectedMatConfig : ScriptableObject
    {
        [SerializeField] private float _glowInterval;
        /// <summary>
        /// x is the alpha at the bottom of the pulse and y the alpha at the top.
        /// </summary>
        [SerializeField] private Vector2 _glowRange;
        public float GlowInterval => _glowInterval;
        public Vector2 GlowRange => _glowRange;
    }
}
