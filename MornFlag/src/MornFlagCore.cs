using System.Collections.Generic;

namespace MornFlag
{
    /// <summary>
    /// In-memory flag store behind both the read and the write side; flags are not persisted.
    /// </summary>
    public class MornFlagCore : IMornFlagGetter, IMornFlagSetter
    {
        private readonly HashSet<string> _flags = new();

        public bool GetFlag(string key)
        {
            return _flags.Contains(key);
        }

        public void FlagOn(string key)
        {
            _flags.Add(key);
        }

        public void FlagOff(string key)
        {
            _flags.Remove(key);
        }
    }
}
