/*
 * Names the game modes, with None as the zero default.
 */
namespace  MomottoCrash
{
    public enum GameMode
    {
        None,
        // ストーリーモード
        Story,
        // フリープレイ
        FreePlay,
    }
}
