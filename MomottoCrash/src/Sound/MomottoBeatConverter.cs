/*
 * Supplies MornBeatConverterBase with its table of note flags and the characters that stand for
 * them, and can be created as an asset from the menu.
 */
using MornBeat;
using UnityEngine;

namespace MomottoCrash.Sound
{
    [CreateAssetMenu(menuName = "MomottoCrash/MomottoBeatConverter")]
    public sealed class MomottoBeatConverter : MornBeatConverterBase
    {
        /// <summary>
        /// Every entry except the silent one sets a single bit, and no two entries share a bit, so
        /// each character has its own flag; the silent entry is zero.
        /// </summary>
        protected override (int, char)[] ConvertArray { get; } = new (int, char)[]
        {
            (0b00_000_000_000_000_000_000_000_000_000_00, '0'), // 無音
            (0b00_000_000_000_000_000_000_000_000_000_10, '1'), // 左下
            (0b00_000_000_000_000_000_000_000_000_001_00, '2'), // 左上
            (0b00_000_000_000_000_000_000_000_000_010_00, '3'), // 右上
            (0b00_000_000_000_000_000_000_000_000_100_00, '4'), // 右下
            (0b00_000_000_000_000_000_000_000_001_000_00, 'D'), // ダッシュ
            (0b00_000_000_000_000_000_000_000_010_000_00, 'P'), // ジャンプ
            (0b00_000_000_000_000_000_000_000_100_000_00, 'R'),
            (0b00_000_000_000_000_000_000_001_000_000_00, 'S'), // スクラッチ
            (0b00_100_000_000_000_000_000_000_000_000_00, 'E'), // エフェクト
        };
    }
}
