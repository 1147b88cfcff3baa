/*
 * Declares read-only access to boolean flags, each looked up by a string key.
 */
namespace MornFlag
{
    public interface IMornFlagGetter
    {
        bool GetFlag(string key);
    }
}
