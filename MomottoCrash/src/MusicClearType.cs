namespace MomottoCrash
{
    /// <summary>
    /// NoPlay is 0, so an unset value reads as not played.
    /// </summary>
    public enum MusicClearType
    {
        // プレイしていない
        NoPlay,
        // 失敗
        Failed,
        // クリア
        Clear,
        // フルコンボ
        FullCombo,
        // パーフェクト
        Perfect
    }
}
