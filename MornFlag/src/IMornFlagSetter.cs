/*
 * Declares write access that switches a string-keyed flag on or off.
 */
namespace MornFlag
{
    public interface IMornFlagSetter
    {
        void FlagOn(string key);
        void FlagOff(string key);
    }
}
