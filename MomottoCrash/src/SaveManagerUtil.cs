/*
 * Static helpers that set the save library's crypt IV and key before every write or read of the
 * core save file, and stamp the save time on write.
 */
using MornSave;

namespace MomottoCrash
{
    public class SaveManagerUtil
    {
        public static void Save(SaveData saveData)
        {
            MornSaveUtil.CryptIv = "YOUR_CRYPT_IV___";
            MornSaveUtil.CryptKey = "YOUR_CRYPT_KEY__________________";
            // The stamp is local time as year-month-day hour:minute:second text, set on the object
            // just before it is written.
            var now = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            saveData.LastSaveTime = now;
            MornSaveUtil.SaveToFile(MornSaveUtil.GetCoreFilePath(), saveData);
        }

        public static bool TryLoad(out SaveData saveData)
        {
            MornSaveUtil.CryptIv = "YOUR_CRYPT_IV___";
            MornSaveUtil.CryptKey = "YOUR_CRYPT_KEY__________________";
            if (MornSaveUtil.LoadFromFile(MornSaveUtil.GetCoreFilePath(), out saveData))
            {
                return true;
            }

            // On failure the out value is set to null, so callers get null rather than a partial
            // object.
            saveData = null;
            return false;
        }
    }
}
