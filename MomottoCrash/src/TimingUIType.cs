namespace MomottoCrash
{
    // ノーツに表示されるタイミングのUI種類
    public enum TimingUIType
    {
        /// <summary>
        /// 何も表示しない
        /// </summary>
        None,
        /// <summary>
        /// 通常のノーツ
        /// </summary>
        Notes,
        /// <summary>
        /// 猫キスノーツの開始
        /// </summary>
        NekoStart,
        /// <summary>
        /// 猫キスノーツの終端
        /// </summary>
        NekoEnd
    }
}
