/*
 * Forwards achievement unlocks to Steam through MornSteamManager, using the enum member's name as
 * the achievement id. It also offers a static reset that clears Steam stats only when the Steam
 * manager reports it is initialized, and otherwise just logs a failure message.
 */
using MornSteam;
using UnityEngine;

namespace MomottoCrash
{
    public sealed class AchievementService
    {
        public void UnlockAchievement(AchievementType achievementType)
        {
            // None means "no achievement", so it is dropped before logging or calling Steam.
            if (achievementType == AchievementType.None)
            {
                return;
            }

            Debug.Log($"[実績解除] {achievementType}");

            MornSteamManager.SetAchievement(achievementType.ToString());
        }

        public static void ResetAchievement()
        {
            if (MornSteamManager.Initialized)
            {
                // Passing true also clears achievements along with stats, and StoreStats then
                // commits the reset to Steam.
                Steamworks.SteamUserStats.ResetAllStats(true);
                Steamworks.SteamUserStats.StoreStats();
                Debug.Log("Steam実績をリセット");
            }
            else
            {
                Debug.Log("Steam実績のリセットに失敗");
            }
        }
    }
}
