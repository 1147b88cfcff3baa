using System;

namespace MomottoCrash.Sound
{
    /// <summary>
    /// BeatTimeEvent の種類を表すビットフラグ。
    /// ビットOR（|）で複数指定が可能。
    ///   ビットOR（|） で種類の組み合わせを定義できる。
    ///   ビットAND（&amp;） で「この拍イベントの種類が指定の種類を含んでいるか？」を判定できる。
    ///   ビットXOR（^） で2つの種類をトグルできる。
    ///   ビットNOT（~） で指定の種類を除外した種類を取得できる。
    /// 例）
    /// BeatType type = BeatType.NoteB | BeatType.Cat;               // ビットOR（|）で複数指定（必要時に使用）
    /// if ((type &amp; BeatType.Cat) &gt; 0) { /* BeatEventのタイプが Cat を実行 */ } // ビットAND（&amp;）で Cat が選択されているか判定
    /// </summary>
    [Flags]
    public enum BeatType
    {
        /// <summary>未選択 / 処理なし。アイテムの初期値・未決定時の表示用</summary>
        None = 0,
        /// <summary>ボタン A を選択 / 実行</summary>
        NoteA = 1 << 1,
        /// <summary>ボタン B を選択 / 実行</summary>
        NoteB = 1 << 2,
        /// <summary>猫発見</summary>
        Cat = 1 << 3,
        /// <summary>猫発見終了</summary>
        CatEnd = 1 << 4,
        /// <summary>黒犬への変化表現</summary>
        DestroyChange = 1 << 5,
        /// <summary>ノーツの一時停止</summary>
        NotePause = 1 << 6,
        /// <summary>猫演出報酬後の再開処理</summary>
        NoteResume = 1 << 7,
        /// <summary>会話演出</summary>
        Serif = 1 << 8,
        /// <summary>
        /// 演奏終了。操作は無効化される。<br/>
        /// 演奏終了時は必ず送ることを想定しているため効率化のために2のN乗の値にしている
        /// </summary>
        End = 1 << 28,
    }
}
