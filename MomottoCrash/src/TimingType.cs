namespace MomottoCrash
{
    /// <summary>
    /// タイミング判定の結果を表す列挙型
    /// </summary>
    public enum TimingType
    {
        /// <summary>
        /// ミス（無判定）
        /// </summary>
        Miss,
        
        /// <summary>
        /// Bad判定
        /// </summary>
        Bad,
        
        /// <summary>
        /// Good判定
        /// </summary>
        Good,
        
        /// <summary>
        /// Perfect判定
        /// </summary>
        Perfect
    }
}
