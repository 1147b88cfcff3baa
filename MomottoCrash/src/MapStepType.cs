namespace MomottoCrash
{
    /// <summary>
    /// The member order here differs from CharacterType, so the two cannot be cast into each other
    /// by value.
    /// </summary>
    public enum MapStepType
    {
        // セイカのステップ
        Seika,
        // ヒカルのステップ
        Hikaru,
        // ダイアのステップ
        Daia,
        // その他のステップ
        Other,
    }
}
