namespace MomottoCrash
{
    // キャラクタータイプ
    public enum CharacterType
    {
        // ダイア
        Daia,
        // ヒカル
        Hikaru,
        // セイカ
        Seika
    }
}
