namespace MomottoCrash
{
    // 女の子の表情タイプ
    public enum GirlFaceType
    {
        // 悪い
        Bad,
        // 入力しなかった
        Miss,
        // 完璧
        Perfect,
        // 塩モード
        Shio,
        // ペンモード
        Pien,
        // 猫モード
        Neco,
        // 太鼓モード
        Bachi,
        // MEMEモード
        Mesu
    }
}
