// Engine stand-in: JsonUtility over Newtonsoft.Json, serializing what the engine would: public fields and
// [SerializeField] private fields, not properties.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings _settings = new()
        {
            ContractResolver = new FieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static string ToJson(object obj) => obj == null ? "" : JsonConvert.SerializeObject(obj, _settings);
        /// <summary>
        /// Newtonsoft also reads top-level arrays and primitives here, which Unity's JsonUtility
        /// rejects because the JSON must be an object.
        /// </summary>
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, _settings);

        private sealed class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                SceneBlanks.SerializedFields(objectType).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }
    }
}
