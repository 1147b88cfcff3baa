/*
 * Music select screen UI type that adds nothing to UIBase.
 */
namespace MomottoCrash
{
    public sealed class MusicSelectUI : UIBase
    {
    }
}
