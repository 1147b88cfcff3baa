/*
 * Scrolls two text rects to the left without end, leapfrogging them so one always follows the
 * other at a fixed gap.
 */
using MornEnum;
using UnityEngine;
using VContainer;

namespace MomottoCrash
{
    public sealed class ScrollText : MonoBehaviour
    {
        [SerializeField] private float _scrollSpeed = 110f;
        [SerializeField] private RectTransform _leftRect;
        [SerializeField] private RectTransform _rightRect;
        
        private float _distance;
        private float _endX;
        
        private void Awake()
        {
            // 座標を取得しておく
            float leftX = _leftRect.anchoredPosition.x;
            _distance = _rightRect.anchoredPosition.x - _leftRect.anchoredPosition.x ;
            // 左側のstartXを終点に設定
            _endX = leftX - _distance;
        }

        /// <summary>
        /// Movement is scaled by Time.deltaTime, so _scrollSpeed is in anchored units per second.
        /// </summary>
        private void Update()
        {
            for (int i = 0; i < 2; i++)
            {
                RectTransform rect = (i == 0) ? _leftRect : _rightRect;
                Vector2 pos = rect.anchoredPosition;

                // 座標をスクロールスピード分動かす
                pos.x -= _scrollSpeed * Time.deltaTime;
                // 終点に到着したら反対側に再配置
                if (pos.x < _endX)
                {
                    // With left at 0 and right at 500, the gap is 500 and the end point is -500; a
                    // rect passing -500 jumps forward 1000 to about 500, just behind the other.
                    pos.x += _distance * 2f;
                }

                rect.anchoredPosition = pos;
            }
        }
    }
}
