/*
 * Stores one integer result per result type for the result screen.
 */
using System.Collections.Generic;

namespace MomottoCrash.Result
{
    public sealed class ResultHolder
    {
        readonly Dictionary<ResultType, int> _resultDictionary = new();

        public int GetResult(ResultType result)
        {
            // A type that was never set yields a fresh random value from 0 to 99 on every call,
            // not a stored one.
            if (!_resultDictionary.ContainsKey(result))
            {
                return UnityEngine.Random.Range(0, 100);
            }

            return _resultDictionary[result];
        }

        public void SetResult(ResultType result, int value)
        {
            _resultDictionary[result] = value;
        }
    }
}
