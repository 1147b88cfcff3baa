// Library replacement: the namespace the game imports; no member of it is used.
namespace MornEnum
{
    internal static class MornEnumPlaceholder
    {
    }
}
