// Library replacement (working): scene keys and the global table that names their scenes.
using System;
using System.Collections.Generic;
using MornGlobal;
using UnityEngine;

namespace MornScene
{
    /// <summary>A serialized scene key.</summary>
    [Serializable]
    public class MornSceneType
    {
        [SerializeField] private string _key;

        public MornSceneType()
        {
        }

        public MornSceneType(string key)
        {
            _key = key;
        }

        public string Key => _key;
    }

    public sealed class MornSceneGlobal : MornGlobalBase<MornSceneGlobal>
    {
        [Serializable]
        public class Entry
        {
            public string Key;
            public string SceneName;
        }

        [SerializeField] private List<Entry> _scenes = new();

        protected override string ModuleName => "MornScene";

        /// <summary>The scene's name from the table; the key itself where the table has no entry.</summary>
        public string ToScene(MornSceneType type)
        {
            var entry = _scenes.Find(e => e.Key == type.Key);
            return entry != null ? entry.SceneName : type.Key;
        }
    }
}
