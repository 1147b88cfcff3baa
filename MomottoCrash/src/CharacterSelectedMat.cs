/*
 * Pulses a sprite's outline alpha every frame through a MaterialPropertyBlock, using the period
 * and range from CharacterSelectedMatConfig. The shader property ID is looked up once and shared.
 * The block is made in Start and reused in each Update.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace MomottoCrash
{
    public sealed class CharacterSelectedMat : MonoBehaviour
    {
        private static readonly int _outlineAlpha = Shader.PropertyToID("_OutlineAlpha");
        [SerializeField] private SpriteRenderer _spriteRenderer;
        [SerializeField] private CharacterSelectedMatConfig _config;
        private MaterialPropertyBlock _propertyBlock;
        
        private void Start()
        {
            _propertyBlock = new MaterialPropertyBlock();
        }

        /// <summary>
        /// Period is GlowInterval seconds, so it must be nonzero. With an interval of 2, at time
        /// 0.5 the sine is 1, giving GlowRange.y; at time 0 it is 0.5, giving the midpoint of the
        /// range.
        /// </summary>
        private void Update()
        {
            // Sin関数を0から1までに正規化
            float normalizedSin = Mathf.Sin(Time.time * Mathf.PI * 2 / _config.GlowInterval) * 0.5f + 0.5f;

            // 正規化した値と指定した範囲を掛け合わせて実際のアルファ値を取得
            float currentAlpha = Mathf.Lerp(_config.GlowRange.x, _config.GlowRange.y, normalizedSin);
            _propertyBlock.SetFloat(_outlineAlpha, currentAlpha);
            // A property block changes this renderer only, leaving the shared material as it is.
            _spriteRenderer.SetPropertyBlock(_propertyBlock);
        }
    }
}
