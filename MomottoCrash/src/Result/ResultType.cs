namespace MomottoCrash.Result
{
    /// <summary>
    /// Each member names one statistic shown on the result screen; the values are implicit
    /// integers.
    /// </summary>
    public enum ResultType
    {
        // パーフェクト数
        Perfect,
        // グッド数
        Good,
        // バッド数
        Bad,
        // ミス数
        Miss,
        // 最大コンボ
        MaxCombo,
        // スコア
        Score,
        // 取得率
        Rate
    }
}
