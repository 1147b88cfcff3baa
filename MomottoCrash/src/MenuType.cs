/*
 * Identifies the menu screens: title, character select, music select and options.
 */
namespace MomottoCrash
{
    /// <summary>
    /// メニュー画面種類
    /// </summary>
    public enum MenuType
    {
        Title,
        CharacterSelect,
        MusicSelect,
        Option
    }
}
