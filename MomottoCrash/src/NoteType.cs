namespace MomottoCrash
{
    // ノーツの種類を表す
    public enum NoteType
    {
        /// <summary>
        /// 押すノーツ
        /// </summary>
        PressNote,
        /// <summary>
        /// 蹴るノーツ
        /// </summary>
        KickNote,
        /// <summary>
        /// 猫キスノーツの開始または終了を表しています
        /// </summary>
        Cat
    }
}
