namespace MomottoCrash
{
    /// <summary>
    /// Each Release member follows its action member; the values are implicit, so inserting a
    /// member shifts the later values.
    /// </summary>
    public enum GirlStandState
    {
        /// <summary>
        /// ウェイト
        /// </summary>
        Wait,
        /// <summary>
        /// 押す
        /// </summary>
        Press,
        /// <summary>
        /// 押した
        /// </summary>
        PressRelease,
        /// <summary>
        /// 蹴る
        /// </summary>
        Kick,
        /// <summary>
        /// 蹴った
        /// </summary>
        KickRelease,
        /// <summary>
        /// 猫モード
        /// </summary>
        Cat,
        /// <summary>
        /// 猫モード言い終わり
        /// </summary>
        CatRelease,
    }
}
