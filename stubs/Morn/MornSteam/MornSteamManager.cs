// Library replacement (working): MornSteam; Initialized tries SteamAPI.Init once (cached), achievements go through SteamUserStats.
using System;
using Steamworks;
using UnityEngine;

namespace MornSteam
{
    public static class MornSteamManager
    {
        private static bool? _initialized;

        static MornSteamManager()
        {
            EngineLoop.OnReset += ResetStaticField;
        }

        /// <summary>True only if SteamAPI.Init succeeded; tried on the first read and cached.</summary>
        public static bool Initialized => _initialized ??= TryInit();

        /// <summary>Sets and stores the achievement when Steam is initialised; otherwise does nothing.</summary>
        public static void SetAchievement(string apiName)
        {
            if (!Initialized) return;
            SteamUserStats.SetAchievement(apiName);
            SteamUserStats.StoreStats();
        }

        /// <summary>Forgets the cached Init result, so the next read of Initialized tries again.</summary>
        public static void ResetStaticField() => _initialized = null;

        private static bool TryInit()
        {
            try
            {
                return SteamAPI.Init();
            }
            catch (Exception e)
            {
                Debug.LogWarning($"[MornSteam] SteamAPI.Init failed: {e.Message}");
                return false;
            }
        }
    }
}
