/*
 * Holds shared constants for save data, audio volume, language keys, encryption strings and timing
 * judgement windows with their scores.
 */
namespace MomottoCrash
{
    public static class Const
    {
        public const string SaveVer = "0.0.1";
        public const string SaveKey = "SaveData";
        public const float DefaultVolume = 0.8f;
        public const int VolumeLength = 10;
        public const string LanguageKeyJP = "jp";
        public const string LanguageKeyEN = "en";
        public const string LanguageKeyCN = "zh-CN";
        public const string LanguageKeyTW = "zh-TW";
        public const string LanguageKeyKO = "ko";
        public const string CryptIv = "YOUR_CRYPT_IV_16";
        public const string CryptKey = "YOUR_CRYPT_KEY_32_CHARACTERS_XXX";
        /// <summary>
        /// The tolerances widen in steps of 0.05, from 0.05 for Perfect to 0.15 for Bad.
        /// </summary>
        public const float PerfectDif = 0.05f;
        public const float GoodDif = 0.1f;
        public const float BadDif = 0.15f;
        /// <summary>
        /// Each score pairs with the window of the same name above, and Bad earns zero.
        /// </summary>
        public const int PerfectScore = 100;
        public const int GoodScore = 50;
        public const int BadScore = 0;
    }
}
