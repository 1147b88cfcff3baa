// Library replacement (working): the encrypted save file (JSON through JsonUtility, AES-256-CBC) and
// the serialized flag key.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace MornSave
{
    public static class MornSaveUtil
    {
        public static string CryptIv { get; set; }
        public static string CryptKey { get; set; }

        public static string GetSaveDirPath() => Path.Combine(Application.persistentDataPath, "Save");
        public static string GetCoreFilePath() => Path.Combine(GetSaveDirPath(), "core.sav");

        /// <summary>Writes the data encrypted; the folder is created when missing.</summary>
        public static void SaveToFile<T>(string path, T data)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            using var aes = CreateAes();
            var plain = Encoding.UTF8.GetBytes(JsonUtility.ToJson(data));
            File.WriteAllBytes(path, aes.EncryptCbc(plain, aes.IV));
        }

        /// <summary>False, without throwing, when the file is missing or unreadable.</summary>
        public static bool LoadFromFile<T>(string path, out T data)
        {
            data = default;
            try
            {
                if (!File.Exists(path)) return false;
                using var aes = CreateAes();
                var plain = aes.DecryptCbc(File.ReadAllBytes(path), aes.IV);
                data = JsonUtility.FromJson<T>(Encoding.UTF8.GetString(plain));
                return data != null;
            }
            catch (Exception e)
            {
                Debug.LogWarning($"Save file could not be read: {e.Message}");
                data = default;
                return false;
            }
        }

        private static Aes CreateAes()
        {
            var aes = Aes.Create();
            aes.Key = Encoding.UTF8.GetBytes(CryptKey);
            aes.IV = Encoding.UTF8.GetBytes(CryptIv);
            return aes;
        }
    }

    /// <summary>A serialized flag id, stored in the save's flag list.</summary>
    [Serializable]
    public class MornSaveFlag
    {
        [SerializeField] private string _key;

        public MornSaveFlag()
        {
        }

        public MornSaveFlag(string key)
        {
            _key = key;
        }

        public string Key => _key;
    }

    public sealed class MornSaveFlagService
    {
        private readonly Func<MornSaveFlag, bool> _isRegistered;
        private readonly Action<MornSaveFlag> _register;

        public MornSaveFlagService(Func<MornSaveFlag, bool> isRegistered, Action<MornSaveFlag> register)
        {
            _isRegistered = isRegistered;
            _register = register;
        }

        public bool IsRegistered(MornSaveFlag flag) => _isRegistered(flag);
        public void Register(MornSaveFlag flag) => _register(flag);
    }
}
